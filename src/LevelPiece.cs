/*
 * Builds the editor-side wrapper around one placed level element and stores its per-piece
 * settings. LevelPiece.SetContent adopts a content object as a child and then rebuilds hidden 2D
 * box colliders on the piece from the content's renderers, so the whole piece can be picked.
 * OnTransformChildrenChanged moves nested child pieces in front of or behind the content with
 * small z offsets based on sibling order. LevelPieceConfig is a flat list of string key/value
 * pairs with typed getters and setters, and its lookups can fall back one level to a parent
 * config. LevelPieceConfigHolder and LevelSublayer carry such configs, which the drawer attribute
 * names by member.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using _LevelEditorStuff.Code;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

/// <summary>
/// The logical container for a level piece.
/// Provides editor functionality for placeholders
/// </summary>
[SelectionBase, ExecuteInEditMode]
public class LevelPiece : MonoBehaviour
{
    public bool selectable = true;

    /// <summary>
    /// Written by SetContent; it decides whether the content's layer settings are copied onto this
    /// object there.
    /// </summary>
    [ReadOnly] public bool isChildPiece = false;
    [LevelPieceConfigDrawer(proxyObjectParent = "ParentConfigHolder", proxyFieldParent = "config")]
    public LevelPieceConfig config;
    [LevelPieceConfigDrawer(proxyObject = "ParentConfigHolder", proxyField = "config")]
    public int parentConfigHolder;
    [LevelPieceConfigDrawer(proxyObject = "Sublayer", proxyField = "config")]
    public int sublayerConfigHolder;

    /// <summary>
    /// Searched on every access; GetComponentInChildren checks this object itself before its
    /// children.
    /// </summary>
    public LevelPieceConfigHolder ParentConfigHolder => GetComponentInChildren<LevelPieceConfigHolder>();

    /// <summary>
    /// Also checks this object first before walking up the parents, on every access.
    /// </summary>
    public LevelSublayer Sublayer => GetComponentInParent<LevelSublayer>();

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (isChildPiece)
        {
        }
    }

    [ContextMenu("Refresh Piece")]
    private void UpdateContent()
    {
        SetContent(ContentPiece, isChildPiece);
    }

    public GameObject contentPiece;
    /// <summary>
    /// Adopts content as the piece's visual and rebuilds everything derived from it. The content
    /// must be reparented first, because the LayerBehaviour search and the collider rebuild both
    /// scan this object's hierarchy.
    /// </summary>
    public void SetContent(GameObject content, bool isChildPiece = false)
    {
        this.isChildPiece = isChildPiece;
        this.contentPiece = content;
        content.transform.SetParent(this.transform);
        content.transform.localPosition = Vector3.zero;

        // Content that spawns a unit is handed this piece's object.
        var childPiece = content.GetComponent<SpawnUnitPiece>();
        if (childPiece != null)
        {
            childPiece.LoadModel(gameObject);
        }

        // Copies left by an earlier call are removed with DestroyImmediate, so they are already
        // gone when the child search below runs and cannot be mistaken for the content's own
        // LayerBehaviour.
        gameObject.GetComponents<LayerBehaviour>().ToList().ForEach(DestroyImmediate);
        var layerBehaviour = GetComponentInChildren<LayerBehaviour>();
        if (layerBehaviour != null)
        {
            // Only a top-level piece gets a hidden copy of the layer settings on itself; a child
            // piece gets none.
            if (!isChildPiece)
            {
                
                var behaviourCopy = gameObject.AddComponent<LayerBehaviour>();
                behaviourCopy.yAdjust = layerBehaviour.yAdjust;
                behaviourCopy.SetLayer(layerBehaviour.LayerName);
                behaviourCopy.hideFlags = HideFlags.HideInInspector;
            }

            
            // The content's own behaviour is disabled in both cases, so only the copy on this
            // object, if there is one, stays enabled.
            layerBehaviour.enabled = false;
        }

        UnityTilemapPiece tilemap = content.GetComponent<UnityTilemapPiece>();
        if (tilemap != null)
        {
            tilemap.LoadTilemap(this);
        }

        // Runs last so the colliders match the content as it now sits under this piece.
        CreateSelectorColliderFromChildren();
    }

    [ContextMenu("CreateSelectorColliderFromChildren")]
    public void CreateSelectorColliderFromChildren()
    {
        var spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        this.gameObject.GetComponents<BoxCollider2D>().ToList().ForEach(DestroyImmediate);
        foreach (var renderer in spriteRenderers)
        {
            // Renderer bounds are in world space, so only the center is converted into this
            // piece's local space; the size is used as is.
            var theBounds = renderer.bounds;
            Vector3 centerPointWorld = theBounds.center;

            Vector3 centerPointLocal = transform.worldToLocalMatrix.MultiplyPoint3x4(centerPointWorld);


            var box = gameObject.AddComponent<BoxCollider2D>();
            box.offset = new Vector2(centerPointLocal.x, centerPointLocal.y);
            box.size = theBounds.size;

            box.hideFlags = HideFlags.HideInInspector;
        }

        var sprites = GetComponentsInChildren<tk2dSprite>();
        foreach (var sprite in sprites)
        {
            // tk2dSprite bounds are in the sprite's own space, so the center is taken from
            // sprite-local to world space and then to piece-local space.
            var theBounds = sprite.GetBounds();
            Vector3 centerPointWorld = sprite.transform.localToWorldMatrix.MultiplyPoint3x4(theBounds.center);
            Vector3 centerPointLocal = transform.worldToLocalMatrix.MultiplyPoint3x4(centerPointWorld);

            var box = gameObject.AddComponent<BoxCollider2D>();
            box.offset = new Vector2(centerPointLocal.x, centerPointLocal.y);
            box.size = theBounds.size;

            box.hideFlags = HideFlags.HideInInspector;
        }

        var unitViewComponent = GetComponentInChildren<UnitViewComponent>();
        if (unitViewComponent != null)
        {
            // Offset and size are copied unchanged, without converting between the source object's
            // space and this one.
            BoxCollider2D collider = unitViewComponent.GetComponent<BoxCollider2D>();
            if (collider != null)
            {
                var box = gameObject.AddComponent<BoxCollider2D>();
                box.offset = collider.offset;
                box.size = collider.size;

                box.hideFlags = HideFlags.HideInInspector;
            }
        }
        else
        {
            // This branch needs contentPiece assigned whenever no UnitViewComponent exists below
            // the piece.
            BoxCollider2D collider = contentPiece.GetComponent<BoxCollider2D>();
            if (collider != null)
            {
                var box = gameObject.AddComponent<BoxCollider2D>();
                box.offset = collider.offset;
                box.size = collider.size;

                box.hideFlags = HideFlags.HideInInspector;
            }
        }
    }

    /// <summary>
    /// Only SpriteRenderer alpha changes; tk2dSprite children keep their colors.
    /// </summary>
    public void ChangeOpacity(float opacity)
    {
        foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
        {
            Color col = spriteRenderer.color;
            col.a = opacity;
            spriteRenderer.color = col;
        }
    }

    public void OnDestroy()
    {
    }

    public GameObject ContentPiece => contentPiece;

    /// <summary>
    /// Lets tilemap content write its extra state into the config being saved; other content adds
    /// nothing. Requires contentPiece to be set.
    /// </summary>
    public void ExtendSave(LevelPieceConfig pieceConfig)
    {
        UnityTilemapPiece tilemap = ContentPiece.GetComponent<UnityTilemapPiece>();
        if (tilemap != null)
        {
            tilemap.SaveConfig(pieceConfig);
        }
    }

    /// <summary>
    /// Runs when the direct children change. Each child piece's z becomes -0.001 times its sibling
    /// distance from the content. With children [A, content, B], A gets order -1 and z 0.001, and B
    /// gets order 1 and z -0.001. The content's own z is left as it is. If the content is not a
    /// direct child, IndexOf gives -1, so every order is i + 1.
    /// </summary>
    public void OnTransformChildrenChanged()
    {
        List<LevelPiece> pieceOrder = CalcPieceOrder();

        int rootPieceIndex = pieceOrder.IndexOf(null);
        float offsetPerIndex = -0.001f;

        for (int i = 0; i < pieceOrder.Count; i++)
        {
            LevelPiece current = pieceOrder[i];

            int order = i - rootPieceIndex;

            if (current != null)
            {
                var curTransform = current.transform;
                Vector3 localPosition = curTransform.localPosition;
                localPosition.z = offsetPerIndex * order;
                curTransform.localPosition = localPosition;
            }

            // Logs one line for each entry, the content included, on every change to the children.
            Debug.LogFormat("ORDER PIECE: {0} - {1}", current != null ? current.name : "ROOTPIECE", order);
        }
    }

    /// <summary>
    /// Lists the direct children in sibling order. Child pieces appear as themselves, the content
    /// object appears as a null placeholder, and other children are skipped.
    /// </summary>
    public List<LevelPiece> CalcPieceOrder()
    {
        List<LevelPiece> retVal = new List<LevelPiece>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            var sibling = child.GetComponent<LevelPiece>();
            if (sibling == null)
            {
                if (child.gameObject == contentPiece)
                {
                    retVal.Add(null);
                }

                continue;
            }

            retVal.Add(sibling);
        }

        return retVal;
    }

    /// <summary>
    /// Returns the world positions of the vertices of the first MeshFilter's shared mesh in the
    /// hierarchy, with z dropped. It needs a MeshFilter with a mesh.
    /// </summary>
    public List<Vector2> GetCorners()
    {
        var meshFilter = GetComponentInChildren<MeshFilter>();
        var vectors2 = meshFilter.sharedMesh.vertices
            .Select(vector3 => (Vector2)meshFilter.transform.localToWorldMatrix.MultiplyPoint3x4(vector3));
        return vectors2.ToList();
    }
}

[Serializable]
public class LevelPieceConfig
{
    public const string IS_FLIPPED = "isFlipped";
    public const string UNIT_ID = "unitId";
    public const string UNIT_GROUP = "unitGroup";
    public const string CINEMATIC_ID = "cinematicId";
    public const string CINEMATIC_IDS = "cinematicIds";
    public const string HAS_INITIATIVE = "hasInitiative";
    public const string IS_CINEMATIC = "isCinematic";
    public const string IS_HERO_SPAWN = "isHeroSpawn";
    public const string IS_LEGEND_SPAWN = "isLegendSpawn";
    public const string INITIATIVE_MODIFIER_CIRCUMSTANCE = "initiativeModifierCircumstance";
    public const string NOT_IN_QUEST = "notInQuest";
    public const string FORCED_STATES = "forcedStates";

    [Serializable]
    public class LevelPieceConfigItem
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// Keys match by exact, case-sensitive comparison, and only the first item with a given key is
    /// ever read, updated or removed.
    /// </summary>
    public List<LevelPieceConfigItem> configs = new List<LevelPieceConfigItem>();

    private LevelPieceConfigItem GetItem(string key)
    {
        foreach (LevelPieceConfigItem item in configs)
        {
            if (item.key.Equals(key))
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Falls back only one level, since the parent is asked with no further parent. A key present
    /// here always wins, even when its stored value is null.
    /// </summary>
    public string GetConfig(string key, LevelPieceConfig parent = null)
    {
        LevelPieceConfigItem item = GetItem(key);

        if (item != null)
        {
            return item.value;
        }
        else if (parent != null)
        {
            return parent.GetConfig(key, null);
        }

        return null;
    }

    /// <summary>
    /// Updates the first item with this key, or appends a new item.
    /// </summary>
    public void SetConfig(string key, string value)
    {
        LevelPieceConfigItem item = GetItem(key);
        if (item == null)
        {
            item = new LevelPieceConfigItem();
            item.key = key;
            configs.Add(item);
        }

        item.value = value;
    }

    public void RemoveConfig(string key)
    {
        var retVal = configs.FirstOrDefault(item => item.key.Equals(key));
        if (retVal != null)
        {
            configs.Remove(retVal);
        }
    }


    /// <summary>
    /// Written with the current culture and read back by int.TryParse, which also uses the current
    /// culture.
    /// </summary>
    public void SetInt(string key, int value)
    {
        SetConfig(key, value.ToString());
    }

    public void SetFloat(string key, float value)
    {
        // Written with the current culture; GetFloat accepts either decimal separator, so the
        // text reads back the same under any culture.
        SetConfig(key, value.ToString());
    }

    /// <summary>
    /// Stored as "True" or "False"; bool.TryParse in GetBool ignores case.
    /// </summary>
    public void SetBool(string key, bool value)
    {
        SetConfig(key, value.ToString());
    }

    /// <summary>
    /// Stores the enum member name. For a value with no named member, Enum.GetName returns null,
    /// which is stored and later reads back as unset.
    /// </summary>
    public void SetEnum<T>(string key, T value) where T : struct, IConvertible
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("T must be an enum");
        }

        SetConfig(key, Enum.GetName(typeof(T), value));
    }

    public int? GetInt(string key, LevelPieceConfig parent)
    {
        string str = GetConfig(key, parent);
        if (str == null)
        {
            return null;
        }

        if (int.TryParse(str, out int retVal))
        {
            return retVal;
        }

        return null;
    }

    public float? GetFloat(string key, LevelPieceConfig parent = null)
    {
        string str = GetConfig(key, parent);
        if (str == null)
        {
            return null;
        }

        // Commas become dots before the invariant parse, so "1,5" reads as 1.5. Text with both
        // separators, such as "1.234,5", becomes "1.234.5", fails to parse and gives null.
        if (float.TryParse(str.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float retVal))
        {
            return retVal;
        }

        return null;
    }

    public bool? GetBool(string key, LevelPieceConfig parent = null)
    {
        string str = GetConfig(key, parent);
        if (str == null)
        {
            return null;
        }

        if (bool.TryParse(str, out bool retVal))
        {
            return retVal;
        }

        return null;
    }

    public T? GetEnum<T>(string key, LevelPieceConfig parent = null) where T : struct, IConvertible
    {
        string str = GetConfig(key, parent);
        if (str == null)
        {
            return null;
        }

        try
        {
            // Enum.Parse is case-sensitive here; an unknown name throws ArgumentException, which
            // is turned into null.
            return (T) Enum.Parse(typeof(T), str);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    /// <summary>
    /// The default applies both when the key is missing and when its text does not parse.
    /// </summary>
    public int GetInt(string key, LevelPieceConfig parent, int defaultValue)
    {
        int? retVal = GetInt(key, parent);
        return retVal == null ? defaultValue : retVal.Value;
    }

    public float GetFloat(string key, LevelPieceConfig parent, float defaultValue)
    {
        float? retVal = GetFloat(key, parent);
        return retVal == null ? defaultValue : retVal.Value;
    }

    public bool GetBool(string key, LevelPieceConfig parent, bool defaultValue)
    {
        bool? retVal = GetBool(key, parent);
        return retVal == null ? defaultValue : retVal.Value;
    }

    public T GetEnum<T>(string key, LevelPieceConfig parent, T defaultValue) where T : struct, IConvertible
    {
        T? retVal = this.GetEnum<T>(key, parent);
        return retVal == null ? defaultValue : retVal.Value;
    }

    /// <summary>
    /// Copies each item into a new item object, so later edits to the copy leave this config
    /// unchanged. A null list on this instance is first replaced with an empty one, which changes
    /// this object too.
    /// </summary>
    public LevelPieceConfig Clone()
    {
        LevelPieceConfig newConfig = new LevelPieceConfig();
        if (configs == null)
        {
            configs = new List<LevelPieceConfigItem>();
        }

        newConfig.configs = configs.Select(item => new LevelPieceConfigItem() {key = item.key, value = item.value})
            .ToList();

        return newConfig;
    }

    /// <summary>
    /// This config's keys come first, then the parent keys that are not already listed; repeated
    /// keys within either list are also dropped.
    /// </summary>
    public List<string> GetKeys(LevelPieceConfig parent)
    {
        IEnumerable<string> retVal = configs.Select(item => item.key);
        if (parent != null)
        {
            retVal = retVal.Concat<string>(parent.configs.Select(item => item.key));
        }

        return retVal.Distinct().ToList();
    }

    /// <summary>
    /// Flattens the parent's values into a standalone copy. Parent items are appended only for keys
    /// whose lookup here gives null, so local values win: own [a=1] with parent [a=2, b=3] gives
    /// [a=1, b=3].
    /// </summary>
    public LevelPieceConfig FullCopy(LevelPieceConfig parent)
    {
        LevelPieceConfig newConfig = Clone();
        if (parent != null)
        {
            newConfig.configs.AddRange(from item in parent.configs
                where newConfig.GetConfig(item.key, null) == null
                select new LevelPieceConfigItem() {key = item.key, value = item.value});
        }

        return newConfig;
    }

    public bool IsEmpty()
    {
        return configs.Count == 0;
    }

    /// <summary>
    /// Formats as "[a=1],[b=2]"; an empty config gives an empty string.
    /// </summary>
    public override string ToString()
    {
        return string.Join(",",
            configs.Select(item => string.Format("[{0}={1}]", item.key, item.value)).ToArray<string>());
    }

    /// <summary>
    /// A null config yields null instead of throwing.
    /// </summary>
    public static string ToString(LevelPieceConfig config)
    {
        return config == null ? null : config.ToString();
    }
}

/// <summary>
/// Carries member names as strings. LevelPiece uses proxyObject and proxyField to name a property
/// and its config field, and the Parent pair for a second such reference.
/// </summary>
public class LevelPieceConfigDrawerAttribute : PropertyAttribute
{
    public string proxyObject;
    public string proxyField;

    public string proxyObjectParent;
    public string proxyFieldParent;
}

/// <summary>
/// Component that holds a config; LevelPiece.ParentConfigHolder finds the first one in its
/// hierarchy.
/// </summary>
public class LevelPieceConfigHolder : MonoBehaviour
{
    [LevelPieceConfigDrawer] public LevelPieceConfig config;
}

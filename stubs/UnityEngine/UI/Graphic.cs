// Stand-in for the engine's UI graphics: Graphic, Image, Text, the mesh-effect base and the vertex helper; they hold their values and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender, MaxUpdateValue }
    public interface ICanvasElement { void Rebuild(CanvasUpdate executing); Transform transform { get; } }
    public interface IMaskable { void RecalculateMasking(); }
    public interface IMaterialModifier { Material GetModifiedMaterial(Material baseMaterial); }
    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        public static Material defaultGraphicMaterial { get; } = new Material(Shader.Find("UI/Default"));
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
        public Vector4 raycastPadding { get; set; }
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        /// <summary>
        /// The dirty marks do nothing in this stub, so changing a colour, sprite or text queues no
        /// rebuild; Unity registers the graphic with the canvas update registry.
        /// </summary>
        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void SetNativeSize() { }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        /// <summary>
        /// Sets the renderer colour at once and ignores duration and ignoreTimeScale, whereas Unity
        /// tweens the colour over the duration.
        /// </summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            var c = canvasRenderer.GetColor();
            canvasRenderer.SetColor(new Color(useRGB ? targetColor.r : c.r, useRGB ? targetColor.g : c.g, useRGB ? targetColor.b : c.b, useAlpha ? targetColor.a : c.a));
        }
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic, IMaskable, IMaterialModifier
    {
        public virtual void RecalculateMasking() { }
        /// <summary>
        /// Returns the material unchanged; in Unity a maskable graphic under a mask gets a stencil
        /// material here.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
        public Sprite overrideSprite { get => m_Override != null ? m_Override : m_Sprite; set => m_Override = value; }
        Sprite m_Override;
        public Sprite activeSprite => overrideSprite;
        public Type type { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// Divides by a fixed 100, where Unity divides by the canvas's reference pixels per unit.
        /// So a sprite of 200 pixels per unit and 400 pixels wide gives 2 here and a preferred
        /// width of 200, whatever the canvas holds.
        /// </summary>
        public float pixelsPerUnit => activeSprite != null ? activeSprite.pixelsPerUnit / 100f : 1f;
        public override Texture mainTexture => activeSprite != null ? activeSprite.texture : null;
        public override void SetNativeSize()
        {
            if (activeSprite == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(activeSprite.rect.width / pixelsPerUnit, activeSprite.rect.height / pixelsPerUnit);
        }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float preferredWidth => activeSprite == null ? 0f : activeSprite.rect.width / pixelsPerUnit;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => activeSprite == null ? 0f : activeSprite.rect.height / pixelsPerUnit;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set { if (m_Text != (value ?? "")) { m_Text = value ?? ""; SetVerticesDirty(); } } }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public override Texture mainTexture => null;
        // Sizes measured with a fixed advance of 0.6 em per character and 1.15 em per line, as no font is rendered here.
        string[] Lines => m_Text.Split('\n');
        public virtual float preferredWidth { get { float w = 0f; foreach (var l in Lines) w = Math.Max(w, l.Length * fontSize * 0.6f); return w; } }
        public virtual float preferredHeight => Lines.Length * fontSize * 1.15f * lineSpacing;
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public struct UIVertex
    {
        public Vector3 position, normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();
        public VertexHelper() { }
        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) => AddVert(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f) });
        public void AddVert(UIVertex v) => m_Verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        public void Dispose() => Clear();
    }
}

namespace UnityEngine
{
}

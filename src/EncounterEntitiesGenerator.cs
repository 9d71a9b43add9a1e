using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Order;
using UnityEngine;

public class EncounterEntitiesGenerator : MonoSingleton<EncounterEntitiesGenerator>
{
    /// <summary>
    /// Every random pick in encounters goes through this; it must be assigned before any GetNumber
    /// call.
    /// </summary>
    public System.Random randomGenerator;

    public GameObject InstantiateObject(TemplateObjectData data, Vector2 gridPos)
    {
        var go = GameObject.Instantiate(data.prefabReference, data.parent);
        go.name = data.prefabReference.name;
        // Assigning a Vector2 sets local z to 0.
        go.transform.localPosition = new Vector2(data.xPos, data.yPos);

        if (data.flipX)
        {
            go.transform.localScale = new Vector3(-go.transform.localScale.x, go.transform.localScale.y, go.transform.localScale.z);
        }

        for (int i = 0; i < data.children.Count; i++)
        {
            TemplateObjectDataChild child = data.children[i];
            GameObject goChild = GameObject.Instantiate(child.prefabReference, go.transform);

            //delete Layer.cs to avoid breaking the editor
            var layer = goChild.GetComponent<LayerBehaviour>();
            if (layer != null)
            {
                // Destroy is deferred and meant for play mode, so the editor needs
                // DestroyImmediate.
                if (Application.isPlaying)
                    Destroy(layer);
                else
                    DestroyImmediate(layer);
            }

            // delete prefab component Box Collider 2D
            var box_colliders = goChild.GetComponentsInChildren<BoxCollider2D>();
            foreach (var b in box_colliders)
            {
                if (Application.isPlaying)
                    Destroy(b);
                else
                    DestroyImmediate(b);

            }

            goChild.name = child.prefabReference.name;
            var pos = child.pos;

            // HACK: We need to sort the child pieces on the z-axis, I'm setting the z to the array index so the higher in the list will always have a z less than lower in the list
            int indexPosition = i < data.pieceOrder ? i - data.pieceOrder : i + 1 - data.pieceOrder;
            pos.z = -0.001f * indexPosition;

            goChild.transform.localPosition = pos;
            goChild.transform.localEulerAngles = child.rotation;
            if(child.flipX)
            {
                // Sets an absolute scale, so any scale on the child prefab is discarded.
                goChild.transform.localScale = new Vector3(-1,1,1);
            }
        }
        return go;
    }

    /// <summary>
    /// Gets the unit definition for the given unit id
    /// </summary>
    public UnitDefinition GetUnitDefinition(string unitId)
    {
        return Elrizo.Legends.Model.Game.Units.UnityDefinitionsParser.instance.GetDefinition(unitId);
    }

    public int GetNumberInRange(int[] values)
    {
       // The upper bound is exclusive, so any array index can come out.
       return values[this.randomGenerator.Next(0, values.Length)];
    }

    public int GetNumberInRange(int min, int max)
    {
        // max is exclusive: (0, 3) returns 0, 1 or 2.
        return this.randomGenerator.Next(min, max);
    }

    public float GetNumberBetweenZeroAndOne()
    {
        // Steps of 0.01 from 0 to 0.99; never 1.
        return this.randomGenerator.Next(0, 100) / 100f;
    }

    void Awake()
    {
    }

    void Start()
    {
    }
}

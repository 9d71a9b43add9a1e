/*
 * Builds parallax props into four layer transforms from a list of room definitions, each with two
 * prefabs per list in the order botBG, botFG, topBG, topFG. Generate clears each layer's children
 * on the first room. Then, for every room and list, it adds one "Content" container per slot under
 * the matching layer and clones the prefab into it when one is set.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Paralax
{
    [CreateAssetMenu(menuName = "Elrizo/Legends/Paralax/ParalaxPropDefinition")]
    public class ParalaxPropDefinition : ScriptableObject
    {
        public List<GameObject> botBG;
        public List<GameObject> botFG;
        public List<GameObject> topBG;
        public List<GameObject> topFG;

        /// <summary>
        /// Generate does not call this, and it checks each list for exactly two entries on its own.
        /// </summary>
        public bool IsLength (int desiredLength)
        {
            return botBG.Count == desiredLength &&
                botFG.Count == desiredLength &&
                topBG.Count == desiredLength &&
                topFG.Count == desiredLength;
        }

        /// <summary>
        /// This order decides which layers entry each list goes to in Generate, so the layers
        /// passed there must follow it.
        /// </summary>
        public List<List<GameObject>> AsList ()
        {
            var retVal = new List<List<GameObject>>();
            retVal.Add(botBG);
            retVal.Add(botFG);
            retVal.Add(topBG);
            retVal.Add(topFG);

            return retVal;
        }
    }

    public class ParalaxPropConfigurerStatic : MonoBehaviour
    {
        public void Generate(List<ParalaxPropDefinition> rooms, List<Transform> layers)
        {
            // A wrong layer count stops the method before any child is destroyed.
            if (layers.Count != 4)
            {
                Debug.LogErrorFormat(
                    "Paralax Layer config mismatch - there should be 4 layers, there are {0}", 
                    layers.Count);

                return;
            }

            for (var i = 0; i < rooms.Count; i++)
            {
                var allRoomProps = rooms[i].AsList();
                for (var j = 0; j < 4; j++)
                {
                    var currentLayerProps = allRoomProps[j];
                    // A list without exactly two entries stops the method midway. Rooms and layers
                    // already handled stay built, and layers not yet reached keep their old
                    // children.
                    if (currentLayerProps.Count != 2)
                    {
                        Debug.LogErrorFormat(
                            "Paralax Layer config mismatch - there should be 2 items in the layer config[{0}], there are {1}", 
                            j, currentLayerProps.Count);

                        return;
                    }

                    var layerTransform = layers[j];
                    // Clearing only on the first room lets later rooms append. With 3 rooms, each
                    // layer ends with 6 containers in room order.
                    if (i == 0)
                    {
                        layerTransform.transform.DestroyChildImmediate();
                    }
                    
                    for (var k=0; k<currentLayerProps.Count; k++)
                    {
                        var prop = currentLayerProps[k];
                        // A container is made even for a null prefab, so every room adds exactly
                        // two children to each layer.
                        var container = new GameObject("Content");
                        // Assigning parent keeps the world position, so the local position and
                        // scale are reset afterwards.
                        container.transform.parent = layerTransform.transform;
                        container.transform.localPosition = Vector3.zero;
                        container.transform.localScale = Vector3.one;

                        if (prop != null)
                        {
                            var copy = Instantiate(prop);

                            // The clone is created without a parent and then reparented, so its
                            // local transform is reset the same way.
                            copy.transform.parent = container.transform;
                            copy.transform.localPosition = Vector3.zero;
                            copy.transform.localScale = Vector3.one;
                        }
                    }
                }
            }
        }
    }
}

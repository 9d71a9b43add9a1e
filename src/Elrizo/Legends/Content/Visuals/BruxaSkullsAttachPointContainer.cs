/*
 * Supplies bobbing attach points for a set of skulls. Each skull sits at a fixed offset with its
 * own random phase, so the skulls don't move in step. Names are the prefix followed by a 1-based
 * skull number.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.View.Game.FX;
using UnityEngine;

namespace Elrizo.Legends.Content.Visuals
{
    public class BruxaSkullsAttachPointContainer : MonoBehaviour, AttachPointContainer
    {
        public List<Vector2> skullPos;
        private List<float> offsets;
        public string prefix;
        public float maxVerticalOffset;
        public float offsetPeriod;
        public Transform referenceTransform;


        public void Awake()
        {
            // Sets one phase per skull in [0, π], once. offsets lines up with skullPos as it was
            // at Awake.
            offsets = skullPos.Select(vector2 => Random.Range(0, Mathf.PI)).ToList();
        }

        public void GetAttachPoints(string name, List<Vector2> resultList)
        {
            if (name.StartsWith(prefix))
            {
                // Example: prefix "Skull" and name "Skull2" give index 1. A non-numeric suffix
                // makes int.Parse throw.
                int index = int.Parse(name.Substring(prefix.Length))-1;
                if (index < skullPos.Count)
                {
                    float offset = maxVerticalOffset*Mathf.Sin(Time.timeSinceLevelLoad * offsetPeriod + offsets[index]);
                    var offsetVector = skullPos[index];
                    offsetVector.y += offset;
                    // Mirrors x when the reference transform is flipped by a negative x scale.
                    offsetVector.x *= Mathf.Sign(ReferenceTransform.localScale.x);
                    resultList.Add(offsetVector);
                }
            }
        }

        public Transform ReferenceTransform => referenceTransform;
    }
}

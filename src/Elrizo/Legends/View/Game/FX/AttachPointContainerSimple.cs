/*
 * Holds a serialized list of named 2D points expressed in the space of a reference transform. A
 * lookup appends, in list order, every point whose name matches, so several points can share a
 * name. When the object is selected, an editor gizmo draws every point.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    public class AttachPointContainerSimple : MonoBehaviour, AttachPointContainer
    {
        [System.Serializable]
        public class AttachPoint
        {
            public string name;
            public Vector2 pos;
        }

        [SerializeField]
        private List<AttachPoint> attachPoints;

        [SerializeField]
        private Transform referenceTransform;

        /// <summary>
        /// Appends without clearing the list, so callers must clear it first; an unknown name adds
        /// nothing.
        /// </summary>
        public void GetAttachPoints(string name, List<Vector2> resultList)
        {
            foreach (var attachPoint in attachPoints)
            {
                if (attachPoint.name == name)
                {
                    resultList.Add(attachPoint.pos);
                }
            }
        }

        public Transform ReferenceTransform => referenceTransform;
        
        private void OnDrawGizmosSelected ()
        {
            var oldMatrix = Gizmos.matrix;
            // Drawing through the reference transform's matrix shows each point as local to that
            // transform, the same space the effects use.
            Gizmos.matrix = referenceTransform.localToWorldMatrix;
            
            var oldColor = Gizmos.color;
            Gizmos.color = Color.red;

            foreach (var attachPoint in attachPoints)
            {
                Gizmos.DrawSphere (attachPoint.pos, 0.05f);
            }

            // Restores both gizmo settings so other gizmo drawing is not affected.
            Gizmos.color = oldColor;
            Gizmos.matrix = oldMatrix;
        }
    }
}

/*
 * Reads attach points from serialized exoskeleton data: each definition whose name matches adds
 * one point, the origin passed through that definition's matrix, so duplicate names add several
 * points and no match adds none.
 */
using System.Collections.Generic;
using Elrizo.ExoSkeleton;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX {
    public class AttachPointContainerExoSkeleton : MonoBehaviour, AttachPointContainer {
        [SerializeField]
        private Transform referenceTransform;
        [SerializeField]
        private ExoSkeletonData exoSkeletonData;

        public void GetAttachPoints(string name, List<Vector2> resultList) {
            foreach (AttachPointDef attachPointDef in this.exoSkeletonData.attachPoints) {
                if (attachPointDef.name == name) {
                    Vector2 item = attachPointDef.matrix.Transform(new Vector2(0.0f, 0.0f));
                    resultList.Add(item);
                }
            }
        }

        public Transform ReferenceTransform => referenceTransform;
    }
}

/*
 * Collects named attach points by asking each delegate in list order and stopping at the first one
 * after which the shared result list is non-empty; the reference transform is its own serialized
 * field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX {
    public class AttachPointContainerChain : MonoBehaviour, AttachPointContainer {
        [SerializeField]
        private Transform referenceTransform;
        public List<MonoBehaviour> delegates;

        public void GetAttachPoints(string name, List<Vector2> resultList) {
            foreach (var container in delegates) {
                var test = (container as AttachPointContainer);
                test.GetAttachPoints(name, resultList);
                // The check looks at the whole list, so entries already in it before the call stop
                // the chain after the first delegate.
                if (resultList.Count > 0) {
                    return;
                }
            }
        }

        public Transform ReferenceTransform => referenceTransform;
    }
}

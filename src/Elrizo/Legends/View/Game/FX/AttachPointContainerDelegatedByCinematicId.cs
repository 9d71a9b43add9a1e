/*
 * Forwards attach point queries and the reference transform to the AttachPointContainer found at
 * Start on the object that the cinematic id manager returns for cinematicId; before Start runs,
 * there is no container to forward to.
 */
using System.Collections.Generic;
using Elrizo.Legends.View.Game.CinematicIds;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX {
    public class AttachPointContainerDelegatedByCinematicId : MonoBehaviour, AttachPointContainer {
        private AttachPointContainer container;
        public string cinematicId;

        private void Start() {
            GameObject objectForId = CinematicIdsManagerComponent.Instance.Find(cinematicId);
            this.container = objectForId.GetComponent<AttachPointContainer>();
        }

        public void GetAttachPoints(string name, List<Vector2> resultList) {
            container.GetAttachPoints(name, resultList);
        }

        public Transform ReferenceTransform => container.ReferenceTransform;
    }
}

/*
 * Keeps an object's z derived from its layer and its current x and y, recomputing it through
 * NewLayerManager every frame, in edit mode as well.
 */
using System;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Order {
    [ExecuteInEditMode]
    [AddComponentMenu("SpaceRush/Render/LayerBehaviour")]
    public class LayerBehaviour : MonoBehaviour {
        [SerializeField]
        private Layer.LayerName layerName;
        public float yAdjust;

        public void Update() {
            Vector3 defaultPos = transform.position;
            Vector3 pos = NewLayerManager.GetLayeredPosition(layerName, defaultPos, yAdjust);
            transform.position = pos;
        }

        public void ForceUpdate() {
            Update();
        }

        /// <summary>
        /// Applies the new layer immediately rather than waiting for the next Update.
        /// </summary>
        public void SetLayer(Layer.LayerName layerName) {
            this.layerName = layerName;
            ForceUpdate();
        }

        public void SetPosition(Vector3 pos) {
            throw new Exception("Unsupported Method");
        }

        public Layer.LayerName LayerName => layerName;
    }
}

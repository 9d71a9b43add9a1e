/*
 * Shows where attach points sit on every simple and exoskeleton attach point container in the
 * scene while this component is enabled. On enable it finds the containers and creates one sprite
 * child under each container's reference transform for each named point (Base, Chest, Head,
 * CastPoint). Each frame it moves each sprite to the first position the container reports, or
 * hides it when none is reported. On disable it destroys those sprites, so the next enable
 * rebuilds them from the containers present at that time.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.View.Game.FX;
using UnityEngine;

namespace AssemblyCSharp {
    public class AttachPointContainerDebugger : MonoBehaviour {
        public Sprite headSprite = null;
        public Sprite chestSprite = null;
        public Sprite baseSprite = null;
        public Sprite castSprite = null;

        /// <summary>
        /// Maps each container to its point-name-to-renderer table. It is created in OnEnable and
        /// set to null in OnDisable.
        /// </summary>
        Dictionary<AttachPointContainer, Dictionary<string, SpriteRenderer>> spritesRenderers;

        private void OnEnable() {
            spritesRenderers = new Dictionary<AttachPointContainer, Dictionary<string, SpriteRenderer>>();
            var containers = FindObjectsOfType<AttachPointContainerSimple>()
                .Concat<AttachPointContainer>(FindObjectsOfType<AttachPointContainerExoSkeleton>())
                .ToArray();
            foreach(var container in containers) {
                var renderers = new Dictionary<string, SpriteRenderer>();
                renderers["Base"] = CreateRenderer(container.ReferenceTransform, "Base", baseSprite);
                renderers["Chest"] = CreateRenderer(container.ReferenceTransform, "Chest", chestSprite);
                renderers["Head"] = CreateRenderer(container.ReferenceTransform, "Head", headSprite);
                renderers["CastPoint"] = CreateRenderer(container.ReferenceTransform, "CastPoint", castSprite);
                spritesRenderers[container] = renderers;
            }
        }

        private void OnDisable() {
            foreach(var pair in spritesRenderers) {
                foreach(var pair2 in pair.Value) {
                    var renderer = pair2.Value;
                    // A marker can be destroyed together with its container, so it is only
                    // destroyed if it still exists.
                    if(renderer != null) {
                        Destroy(renderer.gameObject);
                    }
                }
            }
            spritesRenderers = null;
        }

        private void Update() {
            // One list is reused for every query and cleared before each call, so one point's
            // results are never read for the next point.
            var aux = new List<Vector2>();
            foreach(var pair in spritesRenderers) {
                foreach(var renderersPair in pair.Value) {
                    string key = renderersPair.Key;
                    var renderer = renderersPair.Value;
                    if(renderer != null) {
                        aux.Clear();
                        pair.Key.GetAttachPoints(key, aux);
                        if(aux.Count > 0) {
                            renderer.enabled = true;
                            // Only the first reported point is used. The -1 offset moves the
                            // sprite one unit along local negative z, so a point at (2,3) gives
                            // (2,3,-1).
                            renderer.transform.localPosition = (Vector3)aux[0] + new Vector3(0, 0, -1);
                        } else {
                            renderer.enabled = false;
                        }
                    }
                }
            }
        }

        private SpriteRenderer CreateRenderer(Transform parent, string key, Sprite sprite) {
            var go = new GameObject("attach-" + key);
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            renderer.transform.parent = parent;
            renderer.transform.localPosition = new Vector3(0, 0, 0);
            return renderer;
        }
    }
}

/*
 * Builds a hidden outline for a unit graphic. Initialize creates an Outline child and, for each
 * sprite renderer under the graphic, a copy of the outline prefab. Each copy shows the same sprite
 * at the same world x and y, local z 2 and scale 1.1. Show tints every copy and activates the
 * outline; Hide deactivates it; Delete destroys it. Initialize has to run first, since the other
 * methods use the object it stores.
 */
using Elrizo.AssetBundles;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Units.Outline {
    public class EntitySpriteOutline : MonoBehaviour, IOutline {
        #region Private Fields
        private GameObject outline;
        private SpriteRenderer[] sprites;
        #endregion

        #region Interface implementations
        public void Initialize(GameObject graphic) {
            GameObject outline = new GameObject("Outline");
            outline.transform.SetParent(graphic.transform);
            outline.transform.ResetLocal();
            outline.transform.localPosition = new Vector3(0, 0, 2f);

            GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("scenario", "SpriteOutlinePrefab");

            SpriteRenderer[] graphicRenderers = graphic.GetComponentsInChildren<SpriteRenderer>();
            this.sprites = new SpriteRenderer[graphicRenderers.Length];
            for (int i = 0; i < graphicRenderers.Length; i++) {
                SpriteRenderer spriteRenderer = graphicRenderers[i];
                GameObject line = Instantiate(prefab, outline.transform);

                // The world position is copied first, and then only z is overridden in the
                // outline's local space.
                line.transform.position = spriteRenderer.transform.position;

                line.transform.localPosition = new Vector3(line.transform.localPosition.x, line.transform.localPosition.y, 2f);
                var scale = 1.1f;
                // The scale is set outright rather than multiplied by the source sprite's scale.
                line.transform.localScale = new Vector3(scale, scale, 1);

                SpriteRenderer outlineSpriteRenderer = line.GetComponent<SpriteRenderer>();
                outlineSpriteRenderer.sprite = spriteRenderer.sprite;
                sprites[i] = outlineSpriteRenderer;

                // The copies stay active individually; visibility is switched only on the parent
                // outline.
                line.SetActive(true);
            }

            this.outline = outline;
            this.outline.SetActive(false);
        }

        public void Show(Color color) {
            foreach (SpriteRenderer sprite in this.sprites) {
                sprite.color = color;
            }
            this.outline.gameObject.SetActive(true);
            // Show moves the outline from the local z of 2 set at Initialize to 0.
            this.outline.transform.localPosition = new Vector3(0, 0, 0);
        }

        public void Hide() {
            this.outline.gameObject.SetActive(false);
        }

        public void Delete() {
            Destroy(this.outline.gameObject);
        }
        #endregion
    }
}

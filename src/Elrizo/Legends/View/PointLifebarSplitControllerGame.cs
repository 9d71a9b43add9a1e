/*
 * Converts health figures into three segment sizes for a split lifebar: normal life, a white bonus
 * segment and a red penalty segment. SetColors fills the backing controller's enabled colors and
 * dimmed disabled colors in that same index order.
 */
using UnityEngine;

namespace Elrizo.Legends.View {
    public class PointLifebarSplitControllerGame : MonoBehaviour {
        public PointLifebarSplitController backingController;

        private readonly int[] buckets = new int[3];

        public void SetColors(Color lifeColor, Color buffColor, Color debuffColor) {
            backingController.colorConfigEnabled[0] = lifeColor;
            backingController.colorConfigEnabled[1] = buffColor;
            backingController.colorConfigEnabled[2] = debuffColor;

            // Disabled colors are the same hues at 25% alpha.
            backingController.colorConfigDisabled[0] = Colors.WithA(lifeColor, 0.25f);
            backingController.colorConfigDisabled[1] = Colors.WithA(buffColor, 0.25f);
            backingController.colorConfigDisabled[2] = Colors.WithA(debuffColor, 0.25f);
        }

        public void Refresh(int current, int maxHealth, int offsetLife, bool animate = true) {
            int normalMax = maxHealth - offsetLife;


            int offsetWhite = 0;
            int offsetRed = 0;
            // With maxHealth 100 and offsetLife 20, the buckets are 80, 20 and 0. With offsetLife
            // -20, normalMax becomes 120 and then 100, giving 100, 0 and 20. An offset of 0 takes
            // this else branch and leaves the red bucket at 0.
            if (offsetLife > 0) {
                offsetWhite = offsetLife;
            }
            else {
                offsetRed = -offsetLife;
                normalMax -= offsetRed;
            }

            buckets[0] = normalMax;
            buckets[1] = offsetWhite;
            buckets[2] = offsetRed;
            // The same array instance is reused and passed on every call.
            backingController.Refresh(current, buckets, animate);
        }
    }

}

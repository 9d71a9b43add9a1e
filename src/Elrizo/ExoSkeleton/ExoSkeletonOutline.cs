using UnityEngine;

namespace Elrizo.ExoSkeleton {
    /// <summary>
    /// A second skeleton drawn behind a unit in one flat colour: it copies the reference data's
    /// pose every frame onto its own ExoSkeletonData (same asset, its own part scale).
    /// </summary>
    public class ExoSkeletonOutline : MonoBehaviour {
        public ExoSkeletonData referenceExoSkeletonData;

        [SerializeField]
        private Color color = Color.white;

        private ExoSkeletonData data;
        private ExoSkeletonRenderer exoRenderer;
        private int lastRenderVersion = int.MinValue;

        public Color Color {
            get { return color; }
            set {
                color = value;
                if (exoRenderer != null) {
                    exoRenderer.color = value;
                }
            }
        }

        private void Awake() {
            data = GetComponent<ExoSkeletonData>();
            exoRenderer = GetComponent<ExoSkeletonRenderer>();
            if (exoRenderer != null) {
                exoRenderer.color = color;
            }
        }

        /// <summary>
        /// Public so a caller can bring the outline in line with the pose on the frame it shows it.
        /// </summary>
        public void Update() {
            if (referenceExoSkeletonData == null || data == null) {
                return;
            }
            if (referenceExoSkeletonData.renderVersion == lastRenderVersion) {
                return;
            }
            lastRenderVersion = referenceExoSkeletonData.renderVersion;
            data.SetPose(referenceExoSkeletonData.renderOrder, referenceExoSkeletonData.matrices,
                referenceExoSkeletonData.attachPoints, referenceExoSkeletonData.alphas);
        }
    }
}

/*
 * Holds a skeleton's runtime state: parts built from an ExoSkeletonDataAsset and the current pose
 * (render order, matrices, attach points and alphas). An animator or other caller sets the pose
 * through SetPose or SetAnimFrame, and parts can be rescaled, recolored or swapped by name. Every
 * parts or pose change increments renderVersion, and parts changes also increment partsVersion, so
 * a reader can detect a change by comparing counts. The component also runs in edit mode, and its
 * runtime fields are not serialized, so Awake rebuilds the parts and a default pose after each
 * load.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    [ExecuteInEditMode]
    public class ExoSkeletonData : MonoBehaviour {

        [System.NonSerialized]
        public int renderVersion = -1;

        [System.NonSerialized]
        public List<Part> parts = new List<Part>();
        /// <summary>
        /// Uniform factor applied to each part's vertices, about that part's own center, whenever
        /// parts are loaded.
        /// </summary>
        public float partScale = 1f;

        [System.NonSerialized]
        public int[] renderOrder;
        [System.NonSerialized]
        public MatrixFlash[] matrices;
        [System.NonSerialized]
        public List<AttachPointDef> attachPoints;
        [System.NonSerialized]
        public List<float> alphas;

        public ExoSkeletonDataAsset asset;
        /// <summary>
        /// Zero means parts have not been loaded in this instance yet; Awake checks this so that it
        /// loads them only once.
        /// </summary>
        [System.NonSerialized]
        public int partsVersion;

        /// <summary>
        /// With an asset but no pose, shows the first frame of the first animation, so the asset
        /// needs at least one animation with one frame.
        /// </summary>
        public void Awake() {
            if (this.asset != null) {
                if (this.partsVersion == 0) {
                    LoadParts();
                }

                if (renderOrder == null || renderOrder.Length == 0) {
                    var firstFrame = this.asset.animations[0].frames[0];
                    SetPose(firstFrame.renderOrder, firstFrame.matrices, firstFrame.attachPoints, firstFrame.alphas);
                }
            }
        }

        /// <summary>
        /// A null asset is stored, but the previous parts stay in place.
        /// </summary>
        public void UpdateAsset(ExoSkeletonDataAsset asset) {
            this.asset = asset;
            if (this.asset != null) {
                LoadParts();
            }
        }

        /// <summary>
        /// Replaces the parts list with fresh parts from the asset, discarding earlier replacements
        /// and colors.
        /// </summary>
        public void LoadParts() {
            this.parts = asset.LoadParts();
            ApplyPartScale();
            this.partsVersion++;
            this.renderVersion++;
        }

        /// <summary>
        /// Scales each part about the mean of its vertices: the matrix moves the center to the
        /// origin, scales, then moves it back. Example: square (0,0) to (2,2) has center (1,1);
        /// partScale 0.5 gives (0.5,0.5) to (1.5,1.5). A second call scales the already scaled
        /// vertices again.
        /// </summary>
        public void ApplyPartScale() {
            foreach (var part in parts) {
                Vector3 center = new Vector3();
                for (int iv = 0; iv < part.vertices.Length; iv++) {
                    center += (Vector3) part.vertices[iv];
                }

                center /= part.vertices.Length;

                var pivotMatrix = Matrix4x4.TRS(center, Quaternion.identity, Vector3.one);
                pivotMatrix *= Matrix4x4.TRS(Vector3.zero, Quaternion.identity,
                    new Vector3(partScale, partScale, partScale));
                pivotMatrix *= Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one);

                for (int iv = 0; iv < part.vertices.Length; iv++) {
                    part.vertices[iv] = pivotMatrix.MultiplyPoint3x4(part.vertices[iv]);
                }
            }
        }

        /// <summary>
        /// Returns the first animation whose name matches exactly, or -1.
        /// </summary>
        public int FindAnimationIndex(string animationName) {
            var animations = asset.animations;
            for (int i = 0; i < animations.Length; i++) {
                if (animations[i].name == animationName) {
                    return i;
                }
            }
            return -1;
        }

        public bool HasAnimation(string animationName) {
            return FindAnimationIndex(animationName) != -1;
        }

        /// <summary>
        /// Stores the given arrays and lists themselves, not copies, so they stay shared with the
        /// frame they came from.
        /// </summary>
        public void SetPose(int[] renderOrder, MatrixFlash[] matrices, List<AttachPointDef> attachPoints, List<float> alphas) {
            this.renderOrder = renderOrder;
            this.matrices = matrices;
            this.attachPoints = attachPoints;
            this.alphas = alphas;
            this.renderVersion++;
        }

        public void SetAnimFrame(string animationName, int frame) {
            SetAnimFrame(animationName, null, frame);
        }

        /// <summary>
        /// Tries animationName first, then fallback if one is given; throws when neither name is
        /// found.
        /// </summary>
        public void SetAnimFrame(string animationName, string fallback, int frame) {
            var animationIndex = FindAnimationIndex(animationName);
            if (animationIndex == -1) {
                if (fallback != null) {
                    animationIndex = FindAnimationIndex(fallback);
                    if (animationIndex == -1) {
                        throw new System.Exception("Can't find animation: " + animationName + " nor " + fallback +
                                                   " in asset: " + asset.name);
                    }
                } else {
                    throw new System.Exception("Can't find animation: " + animationName + " in asset: " + asset.name);
                }
            }

            var animation = asset.animations[animationIndex];
            var frameCount = animation.frames.Length;
            // Wraps any integer into range, negatives included: with 4 frames, -1 gives (-1+4)%4 =
            // 3 and 9 gives 1. An animation with no frames makes the modulo throw.
            frame = (frame % frameCount + frameCount) % frameCount;
            var f = animation.frames[frame];

            SetPose(f.renderOrder, f.matrices, f.attachPoints, f.alphas);
        }

        /// <summary>
        /// Colors only the current parts; a later LoadParts resets them to white.
        /// </summary>
        public void SetColor(Color color) {
            foreach (var part in parts) {
                part.color = color;
            }
        }

        /// <summary>
        /// Puts a clone of part into the slot with the same name. If no slot matches, nothing is
        /// replaced, yet both counters still increase.
        /// </summary>
        public void ReplacePart(Part part) {
            int partIndex = FindPartIndex(part.name);
            if (partIndex >= 0) {
                parts[partIndex] = part.Clone();
            }
            this.partsVersion++;
            this.renderVersion++;
        }

        public void ReplaceParts(List<Part> parts) {
            foreach (var part in parts) {
                ReplacePart(part);
            }
        }

        /// <summary>
        /// Linear search by name that returns the first match or -1.
        /// </summary>
        public int FindPartIndex(string name) {
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].name == name)
                {
                    return i;
                }
            }
            return -1;
        }
        public void ReplacePart(string newPart, string oldPart) {
            
        }

        /// <summary>
        /// If the portrait image for uniqueId exists, it is loaded into a new texture handed to the
        /// ExoSkeletonRenderer, and the oldPart and Asst_Shadow slots get quads mapped onto it.
        /// Otherwise oldPart's slot receives a clone of newPart's part. Every slot looked up must
        /// exist.
        /// </summary>
        public void ReplacePart(string newPart, string oldPart, string uniqueId) {
            var portraitPath = Path.Combine(ModManager.GetPortraitsPath(), uniqueId, uniqueId + "_MAPMINI.png");
            if (File.Exists(portraitPath)) {
                var bytes = File.ReadAllBytes(portraitPath);
                // LoadImage replaces the 2x2 size with the image's own dimensions.
                var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false, true);
                texture.LoadImage(bytes);
                GetComponent<ExoSkeletonRenderer>().LoadTexture(texture);

                var portraitIndex = FindPartIndex(oldPart);
                // Portrait quad 0.7 wide and 0.7 tall, standing on y=0 and sampling the texture
                // from v=0.2 to the top. Vertices run top-left, top-right, bottom-left,
                // bottom-right, and triangles 0,1,2 and 2,1,3 cover it. It takes the name
                // Asst_Party_ plus uniqueId.
                parts[portraitIndex] = new Part {
                    color = new Color32(255, 255, 255, 255),
                    triangles = new[] { 0, 1, 2, 2, 1, 3 },
                    vertices = new[] {
                        new Vector2(-0.35f, 0.7f), new Vector2(0.35f, 0.7f),
                        new Vector2(-0.35f, 0f), new Vector2(0.35f, 0f)
                    },
                    uvs = new[] {
                        new Vector2(0f, 1f), new Vector2(1f, 1f),
                        new Vector2(0f, 0.2f), new Vector2(1f, 0.2f)
                    },
                    name = "Asst_Party_" + uniqueId
                };

                var shadowIndex = FindPartIndex("Asst_Shadow");
                // Shadow quad 0.3 by 0.15, centered on the origin, sampling the middle half of the
                // strip below v=0.2 that the portrait quad leaves out.
                parts[shadowIndex] = new Part {
                    color = new Color32(255, 255, 255, 255),
                    triangles = new[] { 0, 1, 2, 2, 1, 3 },
                    vertices = new[] {
                        new Vector2(-0.15f, 0.075f), new Vector2(0.15f, 0.075f),
                        new Vector2(-0.15f, -0.075f), new Vector2(0.15f, -0.075f)
                    },
                    uvs = new[] {
                        new Vector2(0.25f, 0.2f), new Vector2(0.75f, 0.2f),
                        new Vector2(0.25f, 0f), new Vector2(0.75f, 0f)
                    },
                    name = "Asst_Shadow"
                };

                this.partsVersion++;
                this.renderVersion++;
                return;
            }

            var newIndex = FindPartIndex(newPart);
            var oldIndex = FindPartIndex(oldPart);
            parts[oldIndex] = parts[newIndex].Clone();
            this.partsVersion++;
            this.renderVersion++;
        }

        [ContextMenu("PrintAnimationNames")]
        public void PrintAnimationNamesMenu() {
            for (int i = 0; i < this.asset.animations.Length; i++)
            {
                var animation = this.asset.animations[i];
                Debug.LogFormat("Animation: {0}", animation.name);
            }
        }

        /// <summary>
        /// Compares renderOrder by reference, so it reports the frames whose array is the one
        /// SetPose last stored, not frames with equal contents.
        /// </summary>
        [ContextMenu("WhichFrame")]
        public void PrintWhichFrame() {
            for (int i = 0; i < this.asset.animations.Length; i++)
            {
                var animation = this.asset.animations[i];
                for (int j = 0; j < animation.frames.Length; j++)
                {
                    if (animation.frames[j].renderOrder == this.renderOrder) {
                        Debug.Log($"Animation: {animation.name} - frame: {j}");
                    }
                }
            }
        }
    }
}

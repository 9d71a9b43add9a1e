/*
 * Rebuilds one dynamic mesh from the ExoSkeletonData on the same object when its renderVersion
 * moves or when the tint or texture changes. Awake caches the components and gives the MeshFilter
 * a mesh marked dynamic. LateUpdate checks the dirty flag and the version, then calls BuildMesh,
 * which refills four reused lists. For each draw slot it places the part chosen by renderOrder
 * through that slot's matrix and tints it by color times the part's own color.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.ExoSkeleton {
    /// <summary>
    /// Draws the current pose of the ExoSkeletonData on the same object as one mesh, one quad per
    /// render slot, tinted by color. The mesh is rebuilt only when the data or the color changed.
    /// </summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class ExoSkeletonRenderer : MonoBehaviour {
        [SerializeField]
        private Color _color = Color.white;

        private ExoSkeletonData data;
        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;
        private Mesh mesh;
        private Texture2D loadedTexture;
        private int lastRenderVersion = int.MinValue;
        /// <summary>
        /// Starts true, so the first LateUpdate builds the mesh even if the data's version matches
        /// the initial lastRenderVersion.
        /// </summary>
        private bool dirty = true;

        private readonly List<Vector3> vertices = new List<Vector3>();
        private readonly List<Vector2> uvs = new List<Vector2>();
        private readonly List<Color32> colors = new List<Color32>();
        private readonly List<int> triangles = new List<int>();

        public Color color {
            get { return _color; }
            set {
                _color = value;
                dirty = true;
            }
        }

        private void Awake() {
            data = GetComponent<ExoSkeletonData>();
            meshFilter = GetComponent<MeshFilter>();
            meshRenderer = GetComponent<MeshRenderer>();
            mesh = new Mesh();
            mesh.MarkDynamic();
            meshFilter.mesh = mesh;
        }

        /// <summary>
        /// Draws with this texture instead of the asset's parts texture (a mod portrait).
        /// </summary>
        public void LoadTexture(Texture2D texture) {
            loadedTexture = texture;
            dirty = true;
        }

        public void LateUpdate() {
            if (data == null || (!dirty && data.renderVersion == lastRenderVersion)) {
                return;
            }
            // The version is stored before building, so the mesh is rebuilt once per version
            // change and not again until it moves.
            lastRenderVersion = data.renderVersion;
            dirty = false;
            BuildMesh();
        }

        private void BuildMesh() {
            vertices.Clear();
            uvs.Clear();
            colors.Clear();
            triangles.Clear();

            // Nothing is drawn until the parts are loaded and a pose is set.
            if (data.renderOrder != null && data.matrices != null && data.parts.Count > 0) {
                for (int i = 0; i < data.renderOrder.Length; i++) {
                    // renderOrder[i] picks which part is drawn in slot i, so the parts list order
                    // and the draw order can differ.
                    Part part = data.parts[data.renderOrder[i]];
                    MatrixFlash m = data.matrices[i];
                    // Alphas, like matrices, are indexed by draw slot.
                    float alpha = data.alphas != null && data.alphas.Count > 0 ? data.alphas[i] : 1f;

                    Color partColor = part.color;
                    partColor.a *= alpha;
                    // Example: a white part at alpha 0.5 under a color of (1, 0, 0, 1) gives a
                    // vertex color of (1, 0, 0, 0.5).
                    Color vertexColor = _color * partColor;

                    // Part triangle indices are local to the part, so they are shifted by the
                    // vertices already added; after two four-vertex parts, offset is 8.
                    int offset = vertices.Count;
                    for (int j = 0; j < part.vertices.Length; j++) {
                        vertices.Add(m.Transform(part.vertices[j]));
                        uvs.Add(part.uvs[j]);
                        colors.Add(vertexColor);
                    }
                    foreach (int triangle in part.triangles) {
                        triangles.Add(offset + triangle);
                    }
                }
            }

            // The mesh is cleared and refilled even when nothing was drawn, so a missing pose
            // leaves an empty mesh.
            mesh.Clear();
            mesh.SetVertices(vertices);
            mesh.SetUVs(0, uvs);
            mesh.SetColors(colors);
            mesh.SetTriangles(triangles, 0);

            // A loaded texture wins; otherwise the first part sprite's texture is used, and with
            // neither the renderer keeps its current property block.
            Texture texture = loadedTexture;
            if (texture == null && data.asset != null && data.asset.partSprites != null && data.asset.partSprites.Count > 0) {
                texture = data.asset.partSprites[0].texture;
            }
            if (texture != null) {
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                meshRenderer.GetPropertyBlock(block);
                block.SetTexture("_MainTex", texture);
                meshRenderer.SetPropertyBlock(block);
            }
        }
    }
}

/*
 * Draws an ExoSkeletonData as a UI mesh. Each part in the render order becomes a quad of four
 * vertices and two triangles, placed by its matrix, tinted by part colour, optional alpha and the
 * graphic's colour, and textured from the first part sprite. LateUpdate marks the graphic dirty
 * when renderVersion changes, so Unity UI rebuilds it through OnPopulateMesh.
 */
using System.Collections.Generic;
using Elrizo.ExoSkeleton;
using UnityEngine.UI;
using UnityEngine;

namespace ExoSkeleton.Code
{
	public class ExoSkeletonUIGraphic : MaskableGraphic
	{
		public ExoSkeletonData exoSkeletonData;
		
    private void LateUpdate() {
      if (exoSkeletonData != null && exoSkeletonData.renderVersion != lastRenderVersion) {
        SetAllDirty();
        lastRenderVersion = exoSkeletonData.renderVersion;
      }
    }

		public override Texture mainTexture {
			get {
				if (exoSkeletonData.asset == null) {
					return null;
				}
				List<Sprite> partSprites = exoSkeletonData.asset.partSprites;
				if (partSprites == null || partSprites.Count == 0 || partSprites[0] == null) {
					Debug.Log("Can't find parts of ExoSkeletonDataAsset: " + exoSkeletonData.asset + ", spritesPath: " +
					          exoSkeletonData.asset.spritesPath);
					return null;
				}
				return partSprites[0].texture;
			}
		}

		private Rect m_UVRect = new Rect (0.0f, 0.0f, 1f, 1f);

		/// <summary>
		/// Any renderVersion other than int.MinValue triggers a rebuild on the first LateUpdate
		/// that sees the data.
		/// </summary>
		private int lastRenderVersion = int.MinValue;

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			Texture tex = mainTexture;
			vh.Clear();
			if (tex != null)
			{
				if (exoSkeletonData.renderOrder == null) {
					return;
				}
				List<Part> parts = exoSkeletonData.parts;
				int[] renderOrder = exoSkeletonData.renderOrder;

				MatrixFlash[] matrices = exoSkeletonData.matrices;
				List<float> alphas = exoSkeletonData.alphas;

				int vertexOffset = 0;
				// Slot i draws part renderOrder[i] but reads matrices and alphas at slot i, so
				// both follow render order, not part order.
				for (int i = 0; i < renderOrder.Length; i++) {
          int index = renderOrder[i];
          Part currentPart = parts[index];

					float partAlpha = alphas != null && alphas.Count > 0 ? alphas[i] : 1f;

					MatrixFlash m = matrices[i];
					for (int j = 0; j < 4; j++) {
						Vector3 vert = (Vector3) currentPart.vertices[j];
            Vector3 transformedVert = (Vector3) m.Transform(vert);
            // Scales the matrix output by 100, so an identity matrix maps (0.5, 0.2) to (50, 20).
            transformedVert *= 100;
						Color vertColor = currentPart.color;
						vertColor.a = partAlpha * vertColor.a;

						vertColor = color * vertColor;
						Vector2 uv = currentPart.uvs[j];
						vh.AddVert(transformedVert, vertColor, uv);
					}

					int[] triangles = currentPart.triangles;
          vh.AddTriangle(vertexOffset + triangles[0], vertexOffset + triangles[1], vertexOffset + triangles[2]);
					vh.AddTriangle(vertexOffset + triangles[3], vertexOffset + triangles[4], vertexOffset + triangles[5]);
          vertexOffset += 4;
				}
			}
		}
	}
}

/*
 * Places parallax layers from the camera position and the encounter sizes given to SetSizes, in
 * edit mode too. Each LateUpdate with at least one size, RecalcTempConfig computes every layer's
 * anchor, the camera position that matches it, and a start and end x for each encounter.
 * LateUpdate then shifts each layer by the camera's displacement times its ratio and moves its
 * children onto those x values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.View.Paralax
{
	[ExecuteInEditMode]
	public class ParalaxEditorManager : MonoBehaviour
	{
		public List<ParalaxLayerConfig> layersConfig;
		public Camera                   camera;
		public float                    depthLayerOffset;
		public List<Vector2>            encounterSizes;

		public void SetSizes ( List<Vector2> sizes )
		{
			encounterSizes = sizes;
		}

		public Rect CameraBounds ( Camera camera )
		{
			var orthoSize = camera.orthographicSize;
			// Orthographic size 5 on a 1920 by 1080 screen gives a width of about 8.89, so the
			// rect is about 17.78 by 10, positioned at the camera's x and y.
			var width = orthoSize * Screen.width / Screen.height;
			return new Rect( camera.transform.position, new Vector2( width * 2, orthoSize * 2 ) );
		}

		public void RecalcTempConfig ()
		{
			var bounds = CameraBounds( camera );

			foreach ( ParalaxLayerConfig config in layersConfig )
			{
				if ( config.go == null )
				{
					// A layer without an object ends the loop, so it and all later layers keep
					// their earlier values.
					return;
				}

				Vector3 camVirtualCenter;
				Vector3 goCenter;

				// Top layers end up anchored at x 0, y 0, and bottom layers at the first
				// encounter's bottom edge; z is depth times depthLayerOffset.
				if ( config.top )
				{
					camVirtualCenter = new Vector3( bounds.width / 2, -bounds.height / 2, 0 );
					goCenter = camVirtualCenter + new Vector3( -bounds.width / 2, bounds.height / 2,
					                                           depthLayerOffset * config.depth );
				}
				else
				{
					camVirtualCenter = new Vector3( bounds.width / 2, -encounterSizes[ 0 ].y + bounds.height / 2, 0 );
					goCenter =
 					camVirtualCenter + new Vector3( -bounds.width / 2, -bounds.height / 2, depthLayerOffset * config.depth );
				}

				config.goCenter = goCenter;
				config.cameraCenter = camVirtualCenter;

				// Calculate content offsets.
				config.contentOffset = new List<float>();
				var offsetAccumulator = 0f;

				// Each encounter adds a start and an end x: ratio.x 0.5, a view 10 wide and widths
				// 20 and 30 give 0, 15, 10, 30.
				foreach ( Vector2 encounterSize in encounterSizes )
				{
					var sizes = bounds.size;
					var sizeOffset = offsetAccumulator;

					var baseShift = -1f * sizeOffset * config.ratio.x;
					var min = ( sizeOffset + baseShift );

					config.contentOffset.Add( min );

					var max = sizes.x;
					offsetAccumulator += encounterSize.x;

					var nextSize = offsetAccumulator - bounds.size.x;


					var nextShift = -1f * nextSize * config.ratio.x;
					var max2 = max + nextSize + nextShift;

					config.contentOffset.Add( max2 );
				}
			}
		}

		public void LateUpdate ()
		{
			if ( encounterSizes.Count == 0 )
			{
				return;
			}


			RecalcTempConfig();
			foreach ( ParalaxLayerConfig config in layersConfig )
			{
				var diff = (Vector2) camera.transform.position - (Vector2) config.cameraCenter;
				// A ratio of (0.5, 0) with the camera 4 units right of cameraCenter moves the
				// layer 2 units right and not vertically.
				Vector3 addition = new Vector3( diff.x * config.ratio.x, diff.y * config.ratio.y );

				config.go.transform.localPosition = config.goCenter + addition;

				// Translate childs to their effectiveness
				for ( int i = 0; i < config.go.transform.childCount; i++ )
				{
					Transform childTransform = config.go.transform.GetChild( i );

					if ( i < config.contentOffset.Count )
					{
						childTransform.localPosition = new Vector3( config.contentOffset[ i ], 0, 0 );
					}
				}
			}
		}

		[Serializable]
		public class ParalaxLayerConfig
		{
			public       bool                   top;
			public       Vector2                ratio;
			public       GameObject             go;
			[NonSerialized] public Vector3                cameraCenter;
			[NonSerialized] public Vector3                goCenter;

			[NonSerialized] public List<float> contentOffset;
			public int depth;
		}
	}
}

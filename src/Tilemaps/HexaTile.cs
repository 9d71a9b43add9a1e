/*
 * Chooses a hex tile's sprite by matching its neighbours' terrain ids against bit masks in
 * TerrainData.tileInfos. Each cell gets a parity flag A from its coordinates, and only tileInfos
 * for this tile's terrain and parity are tried. Each tileInfo's neighbour masks are checked at the
 * offsets in HexaUtils.neighbourCompareOffsets. RefreshTile redraws the cell and its four axis
 * neighbours, so an edit re-runs the matching around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Random = UnityEngine.Random;

namespace Tilemaps {
	[CreateAssetMenu(menuName = "Tilemap/HexaTile")]
	public class HexaTile : Tile {
		public int terrainId;
		public TerrainData terrainData;
		
		public override void RefreshTile(Vector3Int location, ITilemap tileMap) {
			tileMap.RefreshTile(location + new Vector3Int(0,0,0));
			tileMap.RefreshTile(location + new Vector3Int(0,1,0));
			tileMap.RefreshTile(location + new Vector3Int(-1,0,0));
			tileMap.RefreshTile(location + new Vector3Int(0,-1,0));
			tileMap.RefreshTile(location + new Vector3Int(1,0,0));
		}

		public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) {
			if ( tilemap == null ) return;

			// Test.
			var tileTest = tilemap.GetComponent<TileTestController>();
			if (tileTest != null && tileTest.showTerrain) {
				tileData.sprite = terrainData.terrains.Find(terrain => terrain.id == terrainId).sprite;
				return;
			}

			// Zero alpha hides the cell by clearing its sprite and setting a zero scale matrix.
			if ( tilemap.GetColor(position).a == 0 ) {
				// If it's transparent, don't draw anthing.
				tileData.sprite = null;
				tileData.transform = Matrix4x4.Scale(Vector3.zero);
				return;
			}

			tileData.transform = Matrix4x4.identity;
		
			// C# % keeps the sign, so negative results are shifted into 0..1: x -3, y 5 gives xMod
			// 1 and yMod 1.
			int yMod = position.y % 2;
			if ( yMod < 0 ) yMod += 2;
		
			int xMod = position.x % 2;
			if ( xMod < 0 ) xMod += 2;

			// A is true when exactly one coordinate is even: (-3, 5) gives false and (2, 5) gives
			// true.
			bool A = (xMod == 0) ^ (yMod == 0);
		
			var candidateSprites = new List<TerrainData.TileInfo>();

			foreach ( var tileInfo in terrainData.tileInfos ) {
				// If this tileInfo is not for us, skip it.
				if ( tileInfo.terrain != terrainId || tileInfo.A != A ) continue;
			
				bool isFit = true;
				for ( int i = 0; i < tileInfo.neighbours.Length; i++ ) {
					int expected = tileInfo.neighbours[i];

					// Both offset lists hold the same three offsets, so A matters only through the
					// tileInfo.A filter above.
					int Ai = A ? 0 : 1;
					var offset = HexaUtils.neighbourCompareOffsets[Ai][i];
					var tilePos = position + new Vector3Int(offset.x, offset.y, 0);

					var neighbour = tilemap.GetTile(tilePos);
					// An empty cell counts as whatever is expected, so it matches any non-zero
					// mask.
					int actual = expected;
					if ( neighbour != null ) {
						// If the neighbour is not null, check if it matches.
						actual = ((HexaTile) neighbour).terrainId;
					}

					// expected is a mask of allowed terrain ids: mask 6 accepts id 2 or 4 but not
					// 1.
					if ( (expected & actual) == 0 ) {
						// Not a fit.
						isFit = false;
						break;
					}
				}
			
				if ( !isFit ) continue;
			
				candidateSprites.Add(tileInfo);
			}

			// With no fit, the terrain's own error sprite is used, or else the shared
			// brokenSprite.
			if ( candidateSprites.Count == 0 ) {
				var brokenErrorSprite = terrainData.terrains.First(info => info.id == terrainId).errorSprite;
				
				if ( brokenErrorSprite != null ) {
					tileData.sprite = brokenErrorSprite;
					return;
				}
				
				tileData.sprite = terrainData.brokenSprite;
				return;
			}

			// Random.Range with ints excludes the upper bound, so every candidate can be picked,
			// and the pick is rolled again each time tile data is requested.
			var selected = candidateSprites[Random.Range(0, candidateSprites.Count)];
			tileData.sprite = selected.sprite;
		}
	}

	public class HexaUtils {
		public struct HexaInfo {
			private Vector3Int coord;
		}

		/// <summary>
		/// Indexed as [A ? 0 : 1][neighbour index]; each entry is the x,y offset matching the same
		/// index in tileInfo.neighbours.
		/// </summary>
		public static List<List<Vector2Int>> neighbourCompareOffsets = new List<List<Vector2Int>>() {
			// Type A tile offsets.
			new List<Vector2Int>() {
				// N1.
				new Vector2Int(0, 1),
				// Nw.
				new Vector2Int(-1, 0),
				// Ne.
				new Vector2Int(1, 0)
			},
		
			// Type B tile offsets.
			new List<Vector2Int>() {
				new Vector2Int(0, 1),
				new Vector2Int(-1, 0),
				new Vector2Int(1, 0)
			}
		};
	}
}

/*
 * Menu-created asset that pairs a TerrainData reference with a save format string.
 */
using Tilemaps;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Tilemaps
{
    [CreateAssetMenu(menuName = ("Tilemap/" + "TerrainImportData"))]
    public class TerrainImportData : ScriptableObject
    {
        public TerrainData terrainData = null;
        public string saveFormat = null;
    }
}

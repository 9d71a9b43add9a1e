// Stand-in for Tiled2Unity's TiledMap component: the imported map's size and scale.
using UnityEngine;

namespace Tiled2Unity
{
    public class TiledMap : MonoBehaviour
    {
        public int NumTilesWide;
        public int TileWidth;
        public float ExportScale = 1f;
    }
}

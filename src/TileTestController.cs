/*
 * Trims and recolours a Tilemap to a width by height area framed by a one-cell border, and can
 * bake the result into a mesh. In play mode, Awake makes the frame transparent; in edit mode, the
 * context menu colours it grey. OnDrawGizmos outlines the area in red, reaching right and down
 * from the object's position.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class TileTestController : MonoBehaviour
{
    public bool showTerrain = false;

    public int width;
    public int height;

    public void Awake()
    {
        ConstrainMap();
    }

    [ContextMenu("ConstrainMap")]
    public void ConstrainMap()
    {
        ConstrainMap(Application.isPlaying);
    }

    public void ConstrainMap(bool invisibleBorders)
    {
        Tilemap tilemap = GetComponent<Tilemap>();

        Color borderColor = invisibleBorders ? new Color(0, 0, 0, 0) : new Color(0.5f, 0.5f, 0.5f, 1);
        Color bgColor = Color.white;

        foreach (var location in tilemap.cellBounds.allPositionsWithin)
        {
            // With width 4 and height 3, the interior is x 0..3 and y -3..-1, the frame is x -1
            // and 4 plus y 0 and -4, and any cell beyond that is erased.
            if(location.x < -1 || location.y > 0 || location.x > width || location.y < -height - 1)
            {
                tilemap.SetTile(location, null);
            }
            else if(location.x == -1 || location.y == 0 || location.x == width || location.y == -height-1)
            {
                tilemap.SetColor(location, borderColor);
                tilemap.RefreshTile(location);
            }
            else
            {
                tilemap.SetColor(location, bgColor);
            }

        }

        if(invisibleBorders)
        {
            RefreshTilemap();
        }

        // With the TilemapHack option on in play mode, a TileMesh sibling at the same local
        // position bakes the tilemap through TilemapToMesh, and this tilemap object is then
        // deactivated.
        if (Application.isPlaying && invisibleBorders && SROptions.Current.DefaultContainer.TilemapHack)
        {
            GameObject tileMesh = new GameObject("TileMesh");
            tileMesh.transform.parent = transform.parent;
            tileMesh.transform.localPosition = transform.localPosition;
            TilemapToMesh tilemapToMesh = tileMesh.AddComponent<TilemapToMesh>();
            tilemapToMesh.tilemap = tilemap;
            tilemapToMesh.Generate();
            gameObject.SetActive(false);
        }
    }

    [ContextMenu("Refresh")]
    public void RefreshTilemap()
    {
        Tilemap tilemap = GetComponent<Tilemap>();
        tilemap.RefreshAllTiles();
    }

    private void OnDrawGizmos()
    {
        Vector3 cellSize = GetComponent<Tilemap>().layoutGrid.cellSize;
        Vector3 boxSize = new Vector3(cellSize.x * width, cellSize.y * height, 1);
        Vector3 recenter = transform.position + new Vector3(boxSize.x * 0.5f, -boxSize.y * 0.5f,0);

        var prevColor = Gizmos.color;

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(recenter, boxSize);

        Gizmos.color = prevColor;
    }
}

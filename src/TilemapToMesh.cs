using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Bakes every non-empty cell of a tilemap into one quad mesh drawn with the tilemap's material.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(FadeColor))]
public class TilemapToMesh : MonoBehaviour
{
    public Tilemap tilemap;
    MeshFilter meshFilter;
    MeshRenderer meshRenderer;
    Mesh mesh;

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    [ContextMenu("Generate")]
    public void Generate()
    {
        // The mesh filter and renderer are fetched here too when Awake has not run, as in edit
        // mode.
        if (meshFilter == null) meshFilter = GetComponent<MeshFilter>();
        if (meshRenderer == null) meshRenderer = GetComponent<MeshRenderer>();
        mesh = new Mesh();

        // the tilemap layout (ie iso)
        Grid grid = tilemap.layoutGrid;
        // indexes (int) for the bounds
        BoundsInt bounds = tilemap.cellBounds;
        // width and height by (bounds end - start) + 1
        int width = bounds.xMax + 1 - bounds.x;
        // cellBounds max is exclusive, so the + 1 adds one extra row and column that may stay
        // empty.
        int height = bounds.yMax + 1 - bounds.y;

        // setup grid for mesh creation
        Vector3[,] gridPos = new Vector3[width + 1, height + 1];

        // the world position bottom left
        Vector3 pos = grid.GetCellCenterLocal(bounds.min);
        // tile (0,0) is defined by its , move to the extremity bottom left
        pos -= grid.cellSize * 0.5f;

        // for each height and width, increment the bottom left by cell size
        for (int y = 0; y < height + 1; y++)
        {
            for (int x = 0; x < width + 1; x++)
            {
                // Corner grid has one more point than cells on each axis; it ignores layout type,
                // so only rectangular grids come out right.
                gridPos[x, y] = new Vector3(pos.x + (x * grid.cellSize.x), pos.y + (y * grid.cellSize.y), pos.z);
            }
        }

        var verts = new System.Collections.Generic.List<Vector3>();
        var colors = new System.Collections.Generic.List<Color32>();
        var uvs = new System.Collections.Generic.List<Vector2>();
        var triangles = new System.Collections.Generic.List<int>();

        Sprite sprite = null;
        int spriteIndex = 0;

        // iterate through the bounds map (bottoms up)
        for (int y = bounds.y; y < bounds.yMax + 1; y++)
        {
            for (int x = bounds.x; x < bounds.xMax + 1; x++)
            {
                Vector3Int position_cell = new Vector3Int(x, y, 0);

                Sprite sprite_cell = tilemap.GetSprite(position_cell);

                if (sprite_cell != null)
                {
                    // set the verts for the tile, minus the bottom left to offset from local  (0,0)
                    int tile_x = x - bounds.x;
                    int tile_y = y - bounds.y;
                    // Vertex order top-left, top-right, bottom-left, bottom-right; sprite UVs and
                    // triangle indices are assumed to follow that same four-vertex layout.
                    verts.Add(gridPos[tile_x, tile_y + 1]);
                    verts.Add(gridPos[tile_x + 1, tile_y + 1]);
                    verts.Add(gridPos[tile_x, tile_y]);
                    verts.Add(gridPos[tile_x + 1, tile_y]);

                    var cell_color = tilemap.GetColor(position_cell);
                    colors.Add(cell_color);
                    colors.Add(cell_color);
                    colors.Add(cell_color);
                    colors.Add(cell_color);

                    foreach (var uv in sprite_cell.uv)
                    {
                        uvs.Add(uv);
                    }

                    foreach (var triangle in sprite_cell.triangles)
                    {
                        // Each tile adds four vertices, so its triangle indices are shifted by 4
                        // times the tiles already written.
                        triangles.Add(triangle + (4 * spriteIndex));
                    }

                    spriteIndex++;
                    sprite = sprite_cell;
                }
            }
        }
        mesh.Clear();
        mesh.SetVertices(verts);
        mesh.SetUVs(0, uvs);
        mesh.SetColors(colors);

        mesh.SetTriangles(triangles, 0);
        meshFilter.mesh = mesh;

        MaterialPropertyBlock prop = new ();
        // All tiles are drawn with the texture of the last sprite found, so every sprite must
        // share one texture. An empty map leaves sprite null and this throws.
        prop.SetTexture("_MainTex", sprite.texture);
        meshRenderer.SetPropertyBlock(prop);

        meshRenderer.material = tilemap.GetComponent<TilemapRenderer>().sharedMaterial;
    }
}

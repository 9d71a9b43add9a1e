/*
 * Sets up one encounter background: Initialize puts this object on the background layer, adds a
 * FadeColor to the visible part and adds a BoxCollider2D, backgroundLimits, sized to the
 * background. A TileTestController child selects the tiled path; otherwise the first MeshFilter
 * child's mesh bounds are used. backgroundLimits stays unset until Initialize runs, and
 * EncounterTemplate reads its bounds right after.
 */
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.View.Game.Order;
using UnityEngine;

public class EncounterBkgDefinition : MonoBehaviour
{
    public BoardRuntimeStatus boardRuntimeStatus = new BoardRuntimeStatus();
    public class BoardRuntimeStatus
    {
        public HexCoord origin;
    }

    public BoxCollider2D backgroundLimits;
    public GameObject prefab;

    public LevelEditorSave.LevelBoardSave boardMetadata;

    void Start()
    {
    }

    public void Initialize(Vector2 gridPos)
    {
        var layer = transform.gameObject.AddComponent<LayerBehaviour>();
        layer.SetLayer(Layer.LayerName.Background);

        if (null != GetComponentInChildren<TileTestController>())
        {
            // simple tiled grid bkgd
            TileTestController tiledMap = GetComponentInChildren<TileTestController>();
            Grid grid = tiledMap.GetComponentInChildren<Grid>();
            tiledMap.gameObject.AddComponent<FadeColor>();
            backgroundLimits = gameObject.AddComponent<BoxCollider2D>();
            backgroundLimits.size = new Vector2(tiledMap.width * grid.cellSize.x, tiledMap.height * grid.cellSize.y);
            // Size is tile count times cell size, e.g. 20x10 tiles of 0.5 cells give 10x5. The
            // offset adds half of that to the right and downward from the map's local position, so
            // the box's top-left corner sits at the map's origin.
            backgroundLimits.offset = new Vector2(backgroundLimits.size.x / 2f, -backgroundLimits.size.y / 2f) + (Vector2)tiledMap.transform.localPosition;
        }
        else
        {
            // custom prefab bkgd
            MeshFilter meshfilter = transform.GetComponentInChildren<MeshFilter>();
            Mesh mesh = meshfilter.mesh;
            backgroundLimits = layer.gameObject.AddComponent<BoxCollider2D>();
            backgroundLimits.size = new Vector2(mesh.bounds.size.x, mesh.bounds.size.y);
            backgroundLimits.offset = new Vector2(mesh.bounds.center.x, mesh.bounds.center.y);
            meshfilter.gameObject.AddComponent<FadeColor>();
        }
    }
}

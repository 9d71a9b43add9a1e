// Stand-in for the engine's grids and tilemaps: BoundsInt, Grid, and a Tilemap that keeps its tiles and colours by cell and asks tiles for their data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct BoundsInt
    {
        public Vector3Int position, size;
        public BoundsInt(Vector3Int position, Vector3Int size) { this.position = position; this.size = size; }
        public int x => position.x;
        public int y => position.y;
        public int xMin => position.x;
        public int yMin => position.y;
        public int zMin => position.z;
        public int xMax => position.x + size.x;
        public int yMax => position.y + size.y;
        public int zMax => position.z + size.z;
        public Vector3Int min => position;
        public IEnumerable<Vector3Int> allPositionsWithin
        {
            get
            {
                for (int z = zMin; z < zMax; z++) for (int y = yMin; y < yMax; y++) for (int x = xMin; x < xMax; x++) yield return new Vector3Int(x, y, z);
            }
        }
        public override string ToString() => $"Position: {position}, Size: {size}";
    }

    public abstract class GridLayout : Behaviour
    {
        public virtual Vector3 cellSize { get; set; } = Vector3.one;
        public virtual Vector3 cellGap { get; set; }
        // Rectangle cells: cell origin at (cell + gap) * index, in the grid's own space.
        public virtual Vector3 CellToLocal(Vector3Int cell) => new Vector3(cell.x * (cellSize.x + cellGap.x), cell.y * (cellSize.y + cellGap.y), cell.z * (cellSize.z + cellGap.z));
        public Vector3 GetCellCenterLocal(Vector3Int cell) => CellToLocal(cell) + cellSize * 0.5f;
    }
    public sealed class Grid : GridLayout { }
}

namespace UnityEngine.Tilemaps
{
    [Flags] public enum TileFlags { None = 0, LockColor = 1, LockTransform = 2, InstantiateGameObjectRuntimeOnly = 4, LockAll = 3 }

    public struct TileData
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public Matrix4x4 transform { get; set; }
        public GameObject gameObject { get; set; }
        public TileFlags flags { get; set; }
        public Tile.ColliderType colliderType { get; set; }
    }

    public abstract class TileBase : ScriptableObject
    {
        public virtual void RefreshTile(Vector3Int position, ITilemap tilemap) => tilemap.RefreshTile(position);
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) { }
    }

    public class Tile : TileBase
    {
        public enum ColliderType { None, Sprite, Grid }
        public Sprite sprite;
        public Color color = Color.white;
        public Matrix4x4 transform = Matrix4x4.identity;
        public GameObject gameObject;
        public TileFlags flags = TileFlags.LockColor;
        public ColliderType colliderType = ColliderType.Sprite;
        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = sprite; tileData.color = color; tileData.transform = transform;
            tileData.gameObject = gameObject; tileData.flags = flags; tileData.colliderType = colliderType;
        }
    }

    // What a tile sees of the tilemap while it answers for a cell.
    public class ITilemap
    {
        internal readonly Tilemap m_Tilemap;
        internal ITilemap(Tilemap tilemap) { m_Tilemap = tilemap; }
        public TileBase GetTile(Vector3Int position) => m_Tilemap.GetTile(position);
        public Color GetColor(Vector3Int position) => m_Tilemap.GetColor(position);
        public void RefreshTile(Vector3Int position) => m_Tilemap.RefreshTile(position);
        public T GetComponent<T>() => m_Tilemap.GetComponent<T>();
    }

    public sealed class TilemapRenderer : Renderer
    {
    }

    public sealed class Tilemap : GridLayout
    {
        sealed class Cell { public TileBase tile; public Color color = Color.white; public Matrix4x4 transform = Matrix4x4.identity; public TileFlags flags; public TileData data; }
        readonly Dictionary<Vector3Int, Cell> m_Cells = new Dictionary<Vector3Int, Cell>();
        ITilemap m_ITilemap;
        ITilemap Facade => m_ITilemap ??= new ITilemap(this);

        public Color color { get; set; } = Color.white;
        public Grid layoutGrid => GetComponentInParent<Grid>(true);
        public override Vector3 cellSize { get => layoutGrid != null ? layoutGrid.cellSize : base.cellSize; set => base.cellSize = value; }
        public BoundsInt cellBounds
        {
            get
            {
                // The bounds are worked out afresh from the cells that hold a tile, so they shrink
                // when tiles are removed, and with no tile they are all zero; in Unity, cellBounds
                // only shrinks after CompressBounds is called.
                var used = m_Cells.Where(c => c.Value.tile != null).Select(c => c.Key).ToList();
                if (used.Count == 0) return new BoundsInt();
                var min = new Vector3Int(used.Min(p => p.x), used.Min(p => p.y), used.Min(p => p.z));
                var max = new Vector3Int(used.Max(p => p.x), used.Max(p => p.y), used.Max(p => p.z));
                return new BoundsInt(min, max - min + Vector3Int.one);
            }
        }

        Cell At(Vector3Int p) { if (!m_Cells.TryGetValue(p, out var c)) m_Cells[p] = c = new Cell(); return c; }
        public void SetTile(Vector3Int position, TileBase tile)
        {
            var old = m_Cells.TryGetValue(position, out var c) ? c.tile : null;
            At(position).tile = tile;
            if (tile != null) tile.RefreshTile(position, Facade); else RefreshTile(position);
            if (old != null && old != tile) old.RefreshTile(position, Facade);
        }
        public TileBase GetTile(Vector3Int position) => m_Cells.TryGetValue(position, out var c) ? c.tile : null;

        // Takes the tile's data for the cell; the cell's own colour and transform win unless the tile locks them.
        public void RefreshTile(Vector3Int position)
        {
            if (!m_Cells.TryGetValue(position, out var c)) return;
            var data = new TileData { color = Color.white, transform = Matrix4x4.identity };
            c.tile?.GetTileData(position, Facade, ref data);
            c.data = data;
            c.flags = data.flags;
            if ((data.flags & TileFlags.LockColor) != 0) c.color = data.color;
            if ((data.flags & TileFlags.LockTransform) != 0) c.transform = data.transform;
        }
        public void RefreshAllTiles() { foreach (var p in m_Cells.Keys.ToList()) RefreshTile(p); }
        public Sprite GetSprite(Vector3Int position) => m_Cells.TryGetValue(position, out var c) && c.tile != null ? c.data.sprite : null;
        public Color GetColor(Vector3Int position) => m_Cells.TryGetValue(position, out var c) ? c.color : Color.white;
        public void SetColor(Vector3Int position, Color color) { var c = At(position); if ((c.flags & TileFlags.LockColor) == 0) c.color = color; }
    }
}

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
        public BoundsInt(int xMin, int yMin, int zMin, int sizeX, int sizeY, int sizeZ) : this(new Vector3Int(xMin, yMin, zMin), new Vector3Int(sizeX, sizeY, sizeZ)) { }
        public int x => position.x;
        public int y => position.y;
        public int z => position.z;
        public int xMin => position.x;
        public int yMin => position.y;
        public int zMin => position.z;
        public int xMax => position.x + size.x;
        public int yMax => position.y + size.y;
        public int zMax => position.z + size.z;
        public Vector3Int min => position;
        public Vector3Int max => position + size;
        public Vector3 center => new Vector3(position.x + size.x / 2f, position.y + size.y / 2f, position.z + size.z / 2f);
        public bool Contains(Vector3Int p) => p.x >= xMin && p.y >= yMin && p.z >= zMin && p.x < xMax && p.y < yMax && p.z < zMax;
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
        public enum CellLayout { Rectangle, Hexagon, Isometric, IsometricZAsY }
        public enum CellSwizzle { XYZ, XZY, YXZ, YZX, ZXY, ZYX }
        public virtual Vector3 cellSize { get; set; } = Vector3.one;
        public virtual Vector3 cellGap { get; set; }
        public virtual CellLayout cellLayout { get; set; }
        public virtual CellSwizzle cellSwizzle { get; set; }
        // Rectangle cells: cell origin at (cell + gap) * index, in the grid's own space.
        public virtual Vector3 CellToLocal(Vector3Int cell) => new Vector3(cell.x * (cellSize.x + cellGap.x), cell.y * (cellSize.y + cellGap.y), cell.z * (cellSize.z + cellGap.z));
        public virtual Vector3Int LocalToCell(Vector3 local) => new Vector3Int(Mathf.FloorToInt(local.x / (cellSize.x + cellGap.x)), Mathf.FloorToInt(local.y / (cellSize.y + cellGap.y)), cellSize.z + cellGap.z == 0 ? 0 : Mathf.FloorToInt(local.z / (cellSize.z + cellGap.z)));
        public Vector3 CellToWorld(Vector3Int cell) => transform.TransformPoint(CellToLocal(cell));
        public Vector3Int WorldToCell(Vector3 world) => LocalToCell(transform.InverseTransformPoint(world));
        public Vector3 GetCellCenterLocal(Vector3Int cell) => CellToLocal(cell) + cellSize * 0.5f;
        public Vector3 GetCellCenterWorld(Vector3Int cell) => transform.TransformPoint(CellToLocal(cell) + cellSize * 0.5f);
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
        public virtual bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go) => true;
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
        public Vector3Int origin => m_Tilemap.origin;
        public Vector3Int size => m_Tilemap.size;
        public BoundsInt cellBounds => m_Tilemap.cellBounds;
        public TileBase GetTile(Vector3Int position) => m_Tilemap.GetTile(position);
        public T GetTile<T>(Vector3Int position) where T : TileBase => m_Tilemap.GetTile<T>(position);
        public Sprite GetSprite(Vector3Int position) => m_Tilemap.GetSprite(position);
        public Color GetColor(Vector3Int position) => m_Tilemap.GetColor(position);
        public Matrix4x4 GetTransformMatrix(Vector3Int position) => m_Tilemap.GetTransformMatrix(position);
        public void RefreshTile(Vector3Int position) => m_Tilemap.RefreshTile(position);
        public T GetComponent<T>() => m_Tilemap.GetComponent<T>();
    }

    public sealed class TilemapRenderer : Renderer
    {
        public enum SortOrder { BottomLeft, BottomRight, TopLeft, TopRight }
        public enum Mode { Chunk, Individual }
        public SortOrder sortOrder { get; set; }
        public Mode mode { get; set; }
    }

    public sealed class Tilemap : GridLayout
    {
        sealed class Cell { public TileBase tile; public Color color = Color.white; public Matrix4x4 transform = Matrix4x4.identity; public TileFlags flags; public TileData data; }
        readonly Dictionary<Vector3Int, Cell> m_Cells = new Dictionary<Vector3Int, Cell>();
        ITilemap m_ITilemap;
        ITilemap Facade => m_ITilemap ??= new ITilemap(this);

        public Color color { get; set; } = Color.white;
        public Vector3 tileAnchor { get; set; } = new Vector3(0.5f, 0.5f, 0f);
        public Vector3 orientationMatrixOffset { get; set; }
        public Grid layoutGrid => GetComponentInParent<Grid>(true);
        public override Vector3 cellSize { get => layoutGrid != null ? layoutGrid.cellSize : base.cellSize; set => base.cellSize = value; }
        public BoundsInt cellBounds
        {
            get
            {
                var used = m_Cells.Where(c => c.Value.tile != null).Select(c => c.Key).ToList();
                if (used.Count == 0) return new BoundsInt();
                var min = new Vector3Int(used.Min(p => p.x), used.Min(p => p.y), used.Min(p => p.z));
                var max = new Vector3Int(used.Max(p => p.x), used.Max(p => p.y), used.Max(p => p.z));
                return new BoundsInt(min, max - min + Vector3Int.one);
            }
        }
        public Vector3Int origin => cellBounds.position;
        public Vector3Int size => cellBounds.size;
        public int GetUsedTilesCount() => m_Cells.Values.Where(c => c.tile != null).Select(c => c.tile).Distinct().Count();

        Cell At(Vector3Int p) { if (!m_Cells.TryGetValue(p, out var c)) m_Cells[p] = c = new Cell(); return c; }
        public void SetTile(Vector3Int position, TileBase tile)
        {
            var old = m_Cells.TryGetValue(position, out var c) ? c.tile : null;
            At(position).tile = tile;
            if (tile != null) tile.RefreshTile(position, Facade); else RefreshTile(position);
            if (old != null && old != tile) old.RefreshTile(position, Facade);
        }
        public void SetTiles(Vector3Int[] positions, TileBase[] tiles) { for (int i = 0; i < positions.Length; i++) SetTile(positions[i], tiles[i]); }
        public TileBase GetTile(Vector3Int position) => m_Cells.TryGetValue(position, out var c) ? c.tile : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
        public bool HasTile(Vector3Int position) => GetTile(position) != null;
        public void ClearAllTiles() => m_Cells.Clear();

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
        public Matrix4x4 GetTransformMatrix(Vector3Int position) => m_Cells.TryGetValue(position, out var c) ? c.transform : Matrix4x4.identity;
        public void SetTransformMatrix(Vector3Int position, Matrix4x4 transform) { var c = At(position); if ((c.flags & TileFlags.LockTransform) == 0) c.transform = transform; }
        public TileFlags GetTileFlags(Vector3Int position) => m_Cells.TryGetValue(position, out var c) ? c.flags : TileFlags.None;
        public void SetTileFlags(Vector3Int position, TileFlags flags) => At(position).flags = flags;
        public void RemoveTileFlags(Vector3Int position, TileFlags flags) => At(position).flags &= ~flags;
        public void CompressBounds() { foreach (var p in m_Cells.Where(c => c.Value.tile == null).Select(c => c.Key).ToList()) m_Cells.Remove(p); }
    }
}

using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Level piece content painted on a tilemap. The painted cells are kept in the piece's config
/// (key "tiles", as "x,y,z,paletteIndex" entries separated by ';') and painted back when the piece
/// is loaded in the level editor. Tiles that are not in the palette are not saved.
/// </summary>
[RequireComponent(typeof(Tilemap))]
public class UnityTilemapPiece : MonoBehaviour
{
    public const string TILES = "tiles";

    public List<TileBase> palette = new List<TileBase>();

    /// <summary>
    /// A piece without saved tiles keeps the cells the prefab was painted with.
    /// </summary>
    public void LoadTilemap(LevelPiece piece)
    {
        string saved = piece.config != null ? piece.config.GetConfig(TILES) : null;
        if (string.IsNullOrEmpty(saved))
        {
            return;
        }

        Tilemap tilemap = GetComponent<Tilemap>();
        foreach (Vector3Int position in new List<Vector3Int>(tilemap.cellBounds.allPositionsWithin))
        {
            tilemap.SetTile(position, null);
        }

        foreach (string entry in saved.Split(';'))
        {
            string[] fields = entry.Split(',');
            var position = new Vector3Int(
                int.Parse(fields[0], CultureInfo.InvariantCulture),
                int.Parse(fields[1], CultureInfo.InvariantCulture),
                int.Parse(fields[2], CultureInfo.InvariantCulture));
            tilemap.SetTile(position, palette[int.Parse(fields[3], CultureInfo.InvariantCulture)]);
        }
    }

    public void SaveConfig(LevelPieceConfig config)
    {
        Tilemap tilemap = GetComponent<Tilemap>();
        var entries = new List<string>();
        foreach (Vector3Int position in tilemap.cellBounds.allPositionsWithin)
        {
            int index = palette.IndexOf(tilemap.GetTile(position));
            if (index >= 0)
            {
                entries.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
                    position.x, position.y, position.z, index));
            }
        }
        config.SetConfig(TILES, string.Join(";", entries));
    }
}

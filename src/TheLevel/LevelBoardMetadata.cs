using System.Collections.Generic;
using Elrizo.Battlechest.Common.Hexes;

namespace TheLevel
{
    /// <summary>
    /// A level's board as saved by the level editor: its size in hexes and which hexes can be
    /// walked. Hexes the save does not list have no entry.
    /// </summary>
    public class LevelBoardMetadata
    {
        public int hexWidth;
        public int hexHeight;

        private readonly Dictionary<HexCoord, bool> walkable = new Dictionary<HexCoord, bool>();

        public static LevelBoardMetadata Load(LevelEditorSave.LevelBoardSave save)
        {
            var metadata = new LevelBoardMetadata
            {
                hexWidth = save.hexWidth,
                hexHeight = save.hexHeight
            };
            // A coord listed twice keeps its last entry.
            foreach (var item in save.boardState)
            {
                metadata.walkable[item.coord] = item.walkable;
            }
            return metadata;
        }

        /// <summary>
        /// False, and isWalkable false, for a hex the save does not list.
        /// </summary>
        public bool TryGetWalkable(HexCoord coord, out bool isWalkable)
        {
            return walkable.TryGetValue(coord, out isWalkable);
        }
    }
}

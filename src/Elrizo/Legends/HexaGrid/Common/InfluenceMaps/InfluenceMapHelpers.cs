/*
 * Turns influence maps into a choice of hex and builds a ring-shaped map around a group of units,
 * both on the board held by Stage.instance. Map indices are used directly as indices into the
 * board's mapData, so the maps need the layout made by InfluenceMapLogic.Create.
 */
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using System.Linq;
using UnityEngine;
using Util = Elrizo.Legends.Utils.Util;
using System.Collections.Generic;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.HexaGrid.Common.InfluenceMaps
{
    public static class     InfluenceMapHelpers
    {
        public static HexGridItem<GameHexGridItemData>       SelectBestHexaFromMap(InfluenceMap candidatesMap)
        {
            HexGridItem<GameHexGridItemData>   bestHexa = null;
            // Max throws on an empty map. If the top score is 0.1 or less, no hex is picked and
            // null is returned.
            float best = candidatesMap.values.Max();

            if (best > 0.1f)
            {
                List<int> hexaCandidates = new List<int>();
                // Approximately is used so that every cell tied with the top score counts, and one
                // of those cells is then chosen with Random.
                candidatesMap.Filter(hexaCandidates, (i, f) => Mathf.Approximately(f, best));

                int bestHexaIndex   = hexaCandidates.Random();
                bestHexa    = Stage.instance.board.HexGrid.mapData[bestHexaIndex];
            }
            return bestHexa;
        }

        public static InfluenceMap NearUnitMapGenerator
                    (List<Unit>     units, 
                     int            maxRange,
                     int            minRange
                    )
        {
            var map = InfluenceMapLogic.Create();
            map.Set(0);
            foreach (var unit in units)
            {
                InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem, map, 1, maxRange, minRange);
            }

            // The clearing pass runs only after every unit has stamped its ring, so a cell inside
            // minRange of any unit ends at 0 even if it lies in another unit's ring; for example,
            // with maxRange 3 and minRange 2, a cell 2 away from one unit but 1 away from another
            // ends at 0.
            if (minRange > 0)
            {
                foreach (var unit in units)
                {
                    // With startRange 0 this zeroes every cell closer than minRange, the unit's own
                    // cell included.
                    InfluenceMapLogic.SetConstantInfluenceAroundHex(Stage.instance.board.HexGrid, unit.HexGridItem, map, 0, minRange - 1, 0);
                }
            }
            return map;
        }
    }
}

/*
 * Builds and stamps influence maps sized to the board's hex grid. Create gives a map with one
 * value per hex in mapData. InfluenceFromUnits walks the stage's units and lets a caller-given
 * action stamp each one. The three stamping methods write into the hexes around a given hex within
 * a range, passing a filter on isActive to the grid's range lookup. SetConstantInfluenceAroundHex
 * overwrites values, while ConstantInfluenceAroundHex and RadiantInfluenceAroundHex add to them,
 * so overlapping stamps of the first kind replace each other and the others accumulate.
 */
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using System;

namespace Elrizo.Legends.HexaGrid.Common.InfluenceMaps
{
    public class     InfluenceMapLogic
    {
        public static InfluenceMap          Create()
        {
            // New float arrays start at zero, so a fresh map has no influence anywhere.
            InfluenceMap    map = new InfluenceMap(Stage.instance.board.HexGrid.mapData.Length);
            return map;
        }

        public static InfluenceMap          InfluenceFromUnits
                                                (Func<Unit, bool>  unitFilter,
                                                 Action<GameHexGrid<GameHexGridItemData>, Unit, InfluenceMap>    stampAction
                                                )
        {
            var map         = InfluenceMapLogic.Create();
            var hexGrid     = Stage.instance.board.HexGrid;
            foreach(var unit in Stage.instance.units)
            {
                // Units flagged DEAD or DISABLED are skipped before unitFilter is called, so
                // stampAction only sees units that are neither and that pass the filter.
                if (!unit.states.IsOn("DEAD") 
                && !unit.states.IsOn("DISABLED") 
                && unitFilter(unit))
                {
                     stampAction(hexGrid, unit, map);
                }
            }
            return map;
        }

        public static void  SetConstantInfluenceAroundHex
                                (GameHexGrid<GameHexGridItemData>   grid, 
                                 HexGridItem<GameHexGridItemData>   hex, 
                                 InfluenceMap                       influenceMap, 
                                 float                              influence, 
                                 int                                range,
                                 int                                startRange = 0
                                )
        {
            foreach (var other in grid.GetHexsInRangeFlat(hex, range, (item) => item.isActive))
            {
                // The check is inclusive: with startRange 2 and range 3, hexes at distance 2 and 3
                // are written, and the default of 0 writes the whole disc, including the centre
                // hex.
                if(HexCoord.Distance(hex.coord, other.coord) >= startRange)
                {
                    // Assignment replaces whatever value was there, so where stamps overlap, the
                    // last one written decides the cell.
                    influenceMap.values[other.index] = influence;
                }
            }
        }

        public static void  ConstantInfluenceAroundHex
                                (GameHexGrid<GameHexGridItemData>   grid, 
                                 HexGridItem<GameHexGridItemData>   hex, 
                                 InfluenceMap                       influenceMap, 
                                 float                              influence, 
                                 int                                range,
                                 int                                startRange)
        {
            foreach (var other in grid.GetHexsInRangeFlat(hex, range, (item) => item.isActive))
            {
                if (HexCoord.Distance(hex.coord, other.coord) >= startRange)
                {
                    // Adds instead of assigning, so overlapping stamps sum; two units each adding
                    // 1 to a shared hex raise it by 2.
                    influenceMap.values[other.index] += influence;
                }
            }
        }

        public static void  RadiantInfluenceAroundHex
                                (GameHexGrid<GameHexGridItemData>   grid,
                                 HexGridItem<GameHexGridItemData>   hex,
                                 InfluenceMap                       influenceMap,
                                 float                              influence,
                                 int                                range
                                )
        {
            foreach (var other in grid.GetHexsInRangeFlat(hex, range, (item) => item.isActive))
            {
                var distance            = HexCoord.Distance(hex.coord, other.coord);
                // Maps distance from the source range 0..range+1 onto influence..0, so the centre
                // gets the full influence, and because the far end is range+1 rather than range,
                // edge hexes still get a share; for range 3 and influence 4, a linear remap gives
                // 4, 3, 2 and 1 at distances 0 to 3.
                var radiantInfluence    = Util.GeneralLerp(0, range+1, influence, 0, distance);

                influenceMap.values[other.index] += radiantInfluence;
            }
        }
    }
}

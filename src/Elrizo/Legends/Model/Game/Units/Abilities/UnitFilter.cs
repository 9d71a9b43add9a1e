/*
 * Selects units for an ability's area of effect. A UnitFilter is configured through its properties
 * and a SetCenter call, then Filter runs every candidate through PassesFilter. PassesFilter first
 * applies the position-free checks (team, death, targetability, exclusion list, optional custom
 * filter) and then the shape test for Kind. Survivors are either thinned at random or sorted by
 * hex distance from the center and cut to Max. Shape tests and sorting read centerHex, so it must
 * be set through SetCenter or directly before filtering.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Utils;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.Model.Game.Units.Abilities;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    public class UnitFilter
    {
        [System.Flags]
        public enum UnitFilterFlag : long
        {
            NONE = 0,
            /// <summary>
            /// Set this flag to let units in the NON_TARGETABLE state pass.
            /// </summary>
            INCLUDE_NON_TARGETABLE = 1 << 1
        }

        public TeamFilter TeamFilter { get; set; }

        public UnitGroup ReferenceTeam { get; set; } // Team used as reference for friendly/enemy targetting
        public int Max { get; set; } // Maximum number of targets. -1 means no limit
        public int Range { get; set; } // Max range of the targets
        public int MinRange { get; set; } // Minimum range of the targets

        public IList<Unit> ExcludedUnits { get; set; } // Excluded units from the final results

        public bool RandomTargets { get; set; } // If true, randomize the targets instead of taking the ones closest to the center
        public float Width { get; set; }
        public AOEKind Kind { get; set; } // Kind of AOE
        public Vector2 Source { get; set; } // SOurce point where the AOE was cast from, if it has one
        public float MinT { get; set; }
        public float MaxT { get; set; }

        public HexGridItem<GameHexGridItemData> centerHex { get; set; }
        private Vector2 centerPoint;
        private Unit centerUnit;

        public UnitFilterFlag UnitFilterFlags { get; set; }

        public UnitFilterCustomFilter customFilter;
        
        /// <summary>
        /// Defaults: no target limit, a T span of 0 to 1, no minimum range, closest-first ordering
        /// and no flags; Range stays 0.
        /// </summary>
        public UnitFilter()
        {
            Max = -1;
            MinT = 0;
            MaxT = 1;
            MinRange = 0;
            RandomTargets = false;
            this.UnitFilterFlags = UnitFilterFlag.NONE;
        }

        /// <summary>
        /// A point center clears any center unit and snaps to the board hex that contains the
        /// point.
        /// </summary>
        public void SetCenter(Vector3 center)
        {
            centerUnit = null;
            centerPoint = center;
            centerHex = Stage.instance.board.PointToHexItem(centerPoint);
        }

        public void SetCenter(Unit unit)
        {
            centerUnit = unit;
            centerPoint = unit.position;
            centerHex = unit.HexGridItem;
        }

        public bool PassesFilterIgnoringPosition(Unit unit)
        {         
            // The custom filter runs last, so it only sees units that already passed every other
            // check.
            if (!MatchesTeam(unit))
                return false;

            if (unit.states.IsOn("DEAD"))
                return false;

            if (!UnitFilterFlags.HasFlag(UnitFilterFlag.INCLUDE_NON_TARGETABLE) && unit.states.IsOn("NON_TARGETABLE"))
                return false;           

            if (ExcludedUnits != null && ExcludedUnits.Contains(unit))
                return false;

            if (customFilter != null && !customFilter.PassesFilter(this, unit))
                return false;

            return true;
        }
        
        public bool PassesFilter(Unit unit)
        {
            if (!PassesFilterIgnoringPosition(unit))
                return false;

            switch (Kind)
            {
                case AOEKind.DIAMOND:
                    {
                        // Accepts hex distances from MinRange to Range inclusive; Range 2 with
                        // MinRange 1 accepts distances 1 and 2 but not the center hex at 0.
                        int dist = HexCoord.Distance(unit.HexGridItem.coord, centerHex.coord);

                        return dist <= Range && dist >= MinRange;
                    }
                // CENTER never matches a unit, and any Kind not handled here falls through to
                // false below.
                case AOEKind.CENTER: return false;
                case AOEKind.LINE_TOPOLOGY:                          
                    {
                        HexGridItem<GameHexGridItemData> sourceItem = Stage.instance.board.PointToHexItem(Source);
                        HexGridItem<GameHexGridItemData> endItem = centerHex;

                        // A non-zero Range replaces the line's end with the hex HexCoord.GetInLine
                        // derives from source, center and Range; Range 0 keeps the line ending at
                        // centerHex.
                        if (Range != 0)
                            endItem = Stage.instance.board.GetHexItem(HexCoord.GetInLine(sourceItem.coord, endItem.coord, Range));

                        return HexCoord.IsInLine(sourceItem.coord, endItem.coord, unit.HexGridItem.coord);
                    }
            }
            return false;           
        }
        
        private bool MatchesTeam(Unit unit)
        {
            return Util.MatchesTeam(ReferenceTeam, unit.unitGroup, TeamFilter);
        }


        /// <summary>
        /// Appends to filtered without clearing it, and the trimming below applies to the whole
        /// list, including anything that was already in it.
        /// </summary>
        public void Filter(List<Unit> candidates, List<Unit> filtered)
        {
            for (int i = 0; i < candidates.Count; i++)
            {
                Unit candidate = candidates[i];

                if (PassesFilter(candidate))
                    filtered.Add(candidate);
            }
            
            if (RandomTargets)
            {
                // Removes random entries until Max remain, and the survivors keep their candidate
                // order; a Max of 0 or -1 keeps them all.
                if (Max > 0 && filtered.Count > Max)
                {
                    while (filtered.Count > Max)
                    {
                        filtered.RemoveAt(UnityEngine.Random.Range(0, filtered.Count));
                    }
                }
            }
            else
            {
                // Order in ascending order of distance
                filtered.Sort((x, y) =>
                {
                    // List.Sort is not stable, so units at equal distance can end up in any order
                    // relative to each other.
                    int xDist = HexCoord.Distance(x.HexGridItem.coord, centerHex.coord);
                    int yDist = HexCoord.Distance(y.HexGridItem.coord, centerHex.coord);
                    return xDist.CompareTo(yDist);
                });

                if (Max > 0)
                {
                    // With Max 3 and 5 survivors, finalSize is 3 and removeCount is 2, so the
                    // three nearest stay; with 2 survivors finalSize equals Count and nothing is
                    // removed.
                    int finalSize = Math.Min(Max, filtered.Count);
                    int removeCount = filtered.Count - Max;

                    if (finalSize < filtered.Count)
                    {
                        filtered.RemoveRange(finalSize, removeCount);
                    }
                }
            }
        }

        public List<Unit> Filter(List<Unit> candidates)
        {
            List<Unit> filtered = new List<Unit>();
            Filter(candidates, filtered);

            return filtered;
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace Elrizo.Battlechest.Common.Hexes {
    /// <summary>
    /// Cells are stored row by row in odd-r offset layout. The index is col + row * width.
    /// </summary>
    public class HexGrid<T> {
        public readonly int width;
        public readonly int height;
        public readonly HexGridItem<T>[] mapData;

        // reused set of visited hexes for GetHexsInRange
        private readonly HashSet<HexGridItem<T>> tmpHexInRangeFullSet = new HashSet<HexGridItem<T>>();

        public HexGrid(int width, int height) {
            this.width = width;
            this.height = height;
            mapData = new HexGridItem<T>[width * height];

            for (int r = 0; r < height; r++) {
                for (int q = 0; q < width; q++) {
                    var offCoord = new OffsetCoord(q, r);
                    var cubeCoord = OffsetCoord.RoffsetToCube(OffsetCoord.ODD, offCoord);
                    // Inside these loops the clamp never triggers, so index equals q + r * width.
                    var index = OddRToMapDataIndex(offCoord);
                    var gridItem = new HexGridItem<T>() {
                        offsetCoord = offCoord,
                        coord = cubeCoord,
                        index = index
                    };
                    mapData[index] = gridItem;
                }
            }

            // Runs only after every cell exists, because GetNeighbours reads mapData entries that
            // would still be null inside the build loop.
            LoadAllNeighbours();
        }

        public HexCoord OffsetToCube(OffsetCoord offsetCoord) => OffsetCoord.RoffsetToCube(OffsetCoord.ODD, offsetCoord);
        public OffsetCoord CubeToOffset(HexCoord coord) => OffsetCoord.RoffsetFromCube(OffsetCoord.ODD, coord);

        void LoadAllNeighbours() {
            for (int i = 0; i < mapData.Length; i++) {
                mapData[i].neighbours = GetNeighbours(mapData[i].coord);
            }
        }

        /// <summary>
        /// Out-of-range columns and rows are clamped to the nearest edge instead of throwing.
        /// Example: width 10, col 12 gives column 9.
        /// </summary>
        public int OddRToMapDataIndex(OffsetCoord offcord) {
            var column = System.Math.Min(System.Math.Max(0, offcord.col), width - 1);
            var row = System.Math.Min(System.Math.Max(0, offcord.row), height - 1);

            return column + row * width;
        }

        public HexGridItem<T> OddRToMapDataItem(OffsetCoord offcord) {
            int index = OddRToMapDataIndex(offcord);
            return mapData[index];
        }

        public bool IsOddRInBounds(OffsetCoord offcord) {
            return offcord.col >= 0 && offcord.col < width && offcord.row >= 0 && offcord.row < height;
        }

        public bool IsCoordInBounds(HexCoord hexCoord) {
            var offset = OffsetCoord.RoffsetFromCube(OffsetCoord.ODD, hexCoord);
            return IsOddRInBounds(offset);
        }

        /// <summary>
        /// No bounds check. A hex outside the grid returns a clamped edge cell, not null.
        /// </summary>
        public HexGridItem<T> CoordToMapDataItem(HexCoord hexCoord) {
            var offset = OffsetCoord.RoffsetFromCube(OffsetCoord.ODD, hexCoord);
            return OddRToMapDataItem(offset);
        }

        public List<HexGridItem<T>> GetNeighbours(HexCoord hexCoord) {
            var hexGridItemDatas = new List<HexGridItem<T>>();
            foreach (var coord in HexCoord.GetAllNeighbors(hexCoord)) {
                // Required because CoordToMapDataItem would otherwise return a clamped edge cell
                // as a false neighbour.
                if (IsCoordInBounds(coord)) {
                    hexGridItemDatas.Add(CoordToMapDataItem(coord));
                }
            }

            return hexGridItemDatas;
        }

        #region Queries

        /// <summary>
        /// Returns all the hexes within the range of the startHex. 
        /// <param name="startHex"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        /// </summary>
        public List<HexGridItem<T>> GetHexsInRange(HexGridItem<T> startHex, int range) {
            // Filters only on isActive; data passability is not checked here.
            return GetHexsInRange(startHex, range, item => item.isActive)
                .Flatten().ToList();
        }

        ///<summary>
        /// Gets all the neighboring hexes of a start hex by range and links them all up
        /// </summary>
        /// <param name="startHex">the start hex </param>
        /// <param name="range">how many neighbors away you want to make it</param>
        /// <returns>A two-dimensional list lets call LIST[X][y]. The X-dimension is the number of ranges or "rings" away from the hexagon what it is. list[1] is all the rings that are 1 hex away.
        /// The Y-dimension is all the hexagons created on the X-dimension. so list[1][3] is the third hexagon that is 1 hex away from the start.
        /// Dont add "list[0] == all manhatten neightors of 1" + "list[1] = all manhatten neightors of 2"... instead just return the ones that are within the range + 1</returns>
        public HexGridByCost<T> GetHexsInRange( HexGridItem<T> startHex, int range, System.Func<HexGridItem<T>, bool> isPassable) {
            // The visited set is a field cleared on every call, so two calls on one grid must not
            // overlap.
            tmpHexInRangeFullSet.Clear();
            HexGridByCost<T> hexGridByCost = new HexGridByCost<T>(range);
            List<List<HexGridItem<T>>> hexesInRange = hexGridByCost.hexesByCost;

            // ring 0 is the center
            hexGridByCost.hexesByCost[0].Add(startHex);
            tmpHexInRangeFullSet.Add(startHex);
            // Breadth-first: each ring grows only from the previous ring. Bucket i therefore holds
            // hexes whose shortest passable walk is i steps, and rejected hexes block the way.
            for (int depth = 1; depth <= range; depth++) {
                List<HexGridItem<T>> previousRing = hexesInRange[depth - 1];
                List<HexGridItem<T>> currentRing = hexesInRange[depth];

                // For each tile in the previous distance. We need this part to loop through all directions
                foreach (var hex in previousRing) {
                    // Loop through each neighbor.
                    foreach (var neighbor in hex.neighbours) {
                        if ( isPassable(neighbor) == false ) {
                            continue;
                        }
                        // The visited check keeps each hex once, in the lowest step count that
                        // reaches it.
                        if ( tmpHexInRangeFullSet.Contains(neighbor) == false ) {
                            // Lets set the neighbor and mark it as visited
                            tmpHexInRangeFullSet.Add(neighbor);

                            // finally, add the neighbor to the result.
                            currentRing.Add(neighbor);
                        }
                    }
                }
            }

            return hexGridByCost;
        }

        ///<summary>
        /// Gets all the neighboring hexes of a start hex by range and links them all up
        /// </summary>
        /// <param name="startHex">the start hex </param>
        /// <param name="range">how many neighbors away you want to make it</param>
        /// <returns>flat on unique hexes</returns>
        public List<HexGridItem<T>> GetHexsInRangeFlat( HexGridItem<T> startHex, int range, System.Func<HexGridItem<T>, bool> isPassable) {
            // A plain geometric hexagon: impassable hexes do not block the ones behind them, and
            // each hex is filtered on its own. The start hex is included if it passes.
            List<HexGridItem<T>> hexesInRange = new List<HexGridItem<T>>();
            for (int x = -range; x <= range; x++) {
                // Finds the minimum r and maximum r for the range from top
                var r1 = System.Math.Max(-range, -x - range);
                var r2 = System.Math.Min(range, -x + range) ;

                // It gives us the lower and uper limits of the R's, that every X axis position is capable of
                for (var r = r1; r <= r2; r++) {
                    var hexInRange = HexCoord.Add(startHex.coord, new HexCoord(x, r, -x - r));

                    if( IsCoordInBounds(hexInRange) ) {
                        var neighbor = CoordToMapDataItem(hexInRange);
                        if (isPassable(neighbor)) {
                            hexesInRange.Add(neighbor);
                        }
                    }

                }
            }


            return hexesInRange;
        }

        /// <summary>
        /// No bounds check. Ring hexes outside the grid come back as clamped edge cells, so one
        /// edge cell can repeat.
        /// </summary>
        public IEnumerable<HexGridItem<T>> GetHexsInRing(HexGridItem<T> startHex, int range) {
            var mod = HexCoord.Scale(HexCoord.Direction(4), range);
            var coord = HexCoord.Add(startHex.coord, mod);
            for (int i = 0; i < 6; i++) {
                for (int j = 0; j < range; j++) {
                    coord = HexCoord.Neighbor(coord, i);
                    yield return CoordToMapDataItem(coord);
                }
            }
        }

        public int Distance(HexGridItem<T> a, HexGridItem<T> b) {
            return HexCoord.Distance(a.coord, b.coord);
        }

        #endregion

        #region Lines

        public IEnumerable<HexGridItem<T>> Line( HexGridItem<T> a, HexGridItem<T> b) {
            // Points of the line outside the grid map to clamped edge cells.
            return HexCoord.Line( a.coord, b.coord ).Select( CoordToMapDataItem );
        }

        #endregion

        public HexGridItem<T> GetHexInDirection(HexGridItem<T> center, int direction, int range) {
            var coord = HexCoord.GetInDirection(center.coord, direction, range);
            return CoordToMapDataItem(coord);
        }
        
        public IEnumerable<HexGridItem<T>> GetHexRow(HexGridItem<T> center) {
            // Directions 3 and 0 leave r unchanged. Going width + 1 steps each way overshoots the
            // grid, and CoordToMapDataItem clamps both ends onto edge cells.
            var start = GetHexInDirection(center, 3, this.width+1);
            var end = GetHexInDirection(center, 0, this.width+1);

            return Line(start, end);
        }
    }
}

/*
 * One grid cell, holding its cube and offset coordinates, payload, adjacent cells, array index and
 * active flag.
 */
using System.Collections.Generic;

namespace Elrizo.Battlechest.Common.Hexes {
    public class HexGridItem<T> {
        public HexCoord coord;
        public OffsetCoord offsetCoord;
        public T data;
        public List<HexGridItem<T>> neighbours;
        public int index;
        public bool isActive = true;
    }
}

using System;

namespace Elrizo.Battlechest.Common.Hexes {
    /// <summary>
    /// A hex as column and row of a rectangular map. With r-offset rows every other row is
    /// shifted half a hex; ODD shifts the odd rows, EVEN the even ones.
    /// </summary>
    [Serializable]
    public struct OffsetCoord {
        public const int EVEN = 1;
        public const int ODD = -1;

        public int col;
        public int row;

        public OffsetCoord(int col, int row) {
            this.col = col;
            this.row = row;
        }

        public static OffsetCoord RoffsetFromCube(int offset, HexCoord h) {
            int col = h.q + (h.r + offset * (h.r & 1)) / 2;
            return new OffsetCoord(col, h.r);
        }

        public static HexCoord RoffsetToCube(int offset, OffsetCoord h) {
            int q = h.col - (h.row + offset * (h.row & 1)) / 2;
            int r = h.row;
            return new HexCoord(q, r, -q - r);
        }

        public override string ToString() {
            return string.Format("[{0}, {1}]", col, row);
        }
    }
}

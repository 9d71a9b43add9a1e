/*
 * Holds cube hex coordinates as doubles so positions between hex centres can be interpolated and
 * then snapped back to whole hexes by HexRound. HexLinedraw chains HexLerp and HexRound to list
 * the hexes along a straight line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elrizo.Battlechest.Common.Hexes {
    public struct FractionalHexCoord {
        public readonly double q, r, s;

        public FractionalHexCoord(double q, double r, double s) {
            this.q = q;
            this.r = r;
            this.s = s;
        }

        /// <summary>
        /// Rounds each axis, then rebuilds the axis that moved most from the other two so q + r + s
        /// stays 0. For example, (0.4, 0.4, -0.8) rounds to (0, 0, -1) with diffs 0.4, 0.4 and 0.2.
        /// The tie skips q, so r becomes 1, giving (0, 1, -1).
        /// </summary>
        public static HexCoord HexRound(FractionalHexCoord h) {
            var q = (int)Math.Round(h.q);
            var r = (int)Math.Round(h.r);
            var s = (int)Math.Round(h.s);

            var qDiff = Math.Abs(q - h.q);
            var rDiff = Math.Abs(r - h.r);
            var sDiff = Math.Abs(s - h.s);

            if(qDiff > rDiff && qDiff > sDiff) {
                q = -r - s;
            } else if(rDiff > sDiff) {
                r = -q - s;
            } else {
                s = -q - r;
            }

            return new HexCoord(q, r, s);
        }

        public static FractionalHexCoord HexLerp(FractionalHexCoord a, FractionalHexCoord b, double t)
            => new FractionalHexCoord(a.q + (b.q - a.q) * t,
                a.r + (b.r - a.r) * t,
                a.s + (b.s - a.s) * t);

        public static List<HexCoord> HexLinedraw(HexCoord a, HexCoord b) {
            var N = HexCoord.Distance(a, b);
            var results = new List<HexCoord>();
            // Max keeps the step finite when a equals b, and the loop then yields just that one
            // hex.
            var step = 1.0 / Math.Max(N, 1);
            for(var i = 0; i <= N; i++) {
                results.Add(HexRound(HexLerp(a, b, step * i)));
            }

            return results;
        }

        public static implicit operator FractionalHexCoord(HexCoord x)
            => new FractionalHexCoord(x.q, x.r, x.s);

        public static implicit operator HexCoord(FractionalHexCoord x)
            => HexRound(x);
    }
}

/*
 * Maps cube hex coordinates to world points and back. HexToPixel multiplies q and r by the
 * orientation's forward factors f0 to f3, scales the result by size and adds origin. PixelToHex
 * undoes those steps in reverse order with the inverse factors b0 to b3 and returns a fractional
 * hex rather than a whole one. PolygonCorners combines the two, adding each of the six corner
 * offsets to the hex's center.
 */
using System;
using System.Collections.Generic;

namespace Elrizo.Battlechest.Common.Hexes {
    /// <summary>
    /// Converts between hexes and points in world units for an orientation, a hex size and the
    /// point where the hex (0, 0, 0) has its center.
    /// </summary>
    public class Layout {
        /// <summary>
        /// Pointy has start_angle 0.5, so corner 0 lies at 2π·0.5/6 = 30°; flat uses 0, which puts
        /// corner 0 at 0°.
        /// </summary>
        public static readonly Orientation pointy = new Orientation(Math.Sqrt(3.0), Math.Sqrt(3.0) / 2.0, 0.0, 3.0 / 2.0,
            Math.Sqrt(3.0) / 3.0, -1.0 / 3.0, 0.0, 2.0 / 3.0, 0.5);
        public static readonly Orientation flat = new Orientation(3.0 / 2.0, 0.0, Math.Sqrt(3.0) / 2.0, Math.Sqrt(3.0),
            2.0 / 3.0, 0.0, -1.0 / 3.0, Math.Sqrt(3.0) / 3.0, 0.0);

        public readonly Orientation orientation;
        public readonly Point size;
        public readonly Point origin;

        public Layout(Orientation orientation, Point size, Point origin) {
            this.orientation = orientation;
            this.size = size;
            this.origin = origin;
        }

        public static Point HexToPixel(Layout layout, HexCoord h) {
            Orientation M = layout.orientation;
            double x = (M.f0 * h.q + M.f1 * h.r) * layout.size.x;
            double y = (M.f2 * h.q + M.f3 * h.r) * layout.size.y;
            return new Point(x + layout.origin.x, y + layout.origin.y);
        }

        public static FractionalHexCoord PixelToHex(Layout layout, Point p) {
            Orientation M = layout.orientation;
            double px = (p.x - layout.origin.x) / layout.size.x;
            double py = (p.y - layout.origin.y) / layout.size.y;
            double q = M.b0 * px + M.b1 * py;
            double r = M.b2 * px + M.b3 * py;
            // s is derived as -q - r, so the result keeps q + r + s = 0.
            return new FractionalHexCoord(q, r, -q - r);
        }

        public static Point HexCornerOffset(Layout layout, int corner) {
            double angle = 2.0 * Math.PI * (layout.orientation.start_angle + corner) / 6.0;
            // size.x scales the cosine and size.y the sine, so unequal sizes stretch the hexagon
            // along one axis.
            return new Point(layout.size.x * Math.Cos(angle), layout.size.y * Math.Sin(angle));
        }

        public static List<Point> PolygonCorners(Layout layout, HexCoord h) {
            var corners = new List<Point>();
            Point center = HexToPixel(layout, h);
            for (int i = 0; i < 6; i++) {
                Point offset = HexCornerOffset(layout, i);
                corners.Add(new Point(center.x + offset.x, center.y + offset.y));
            }
            return corners;
        }
    }
}

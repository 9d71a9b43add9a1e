/*
 * Tests hex-grid math on cube coordinates. They cover step distance, the six neighbours and the
 * wrap of direction numbers, rounding fractional coordinates back onto q + r + s = 0, conversion
 * between offset and cube coordinates on a bounded grid, and the round trip between a pixel layout
 * and its hexes. Each test builds its own values.
 */
using System.Linq;
using Elrizo.Battlechest.Common.Hexes;
using Xunit;

namespace Legends.Tests
{
    public class Hexes
    {
        [Fact]
        public void DistanceCountsSteps()
        {
            var a = new HexCoord(0, 0, 0);
            var b = new HexCoord(2, -3, 1);
            // The difference parts are 2, -3 and 1, and the largest absolute part, 3, is the
            // number of steps.
            Assert.Equal(3, HexCoord.Distance(a, b));
            Assert.Equal(3, HexCoord.Distance(b, a));
            Assert.Equal(0, HexCoord.Distance(b, b));
        }

        [Fact]
        public void NeighboursAreTheSixHexesOneStepAway()
        {
            var center = new HexCoord(1, -2, 1);
            var neighbours = HexCoord.GetAllNeighbors(center);
            // Distinct catches two directions that give the same hex.
            Assert.Equal(6, neighbours.Distinct().Count());
            Assert.All(neighbours, n => Assert.Equal(1, HexCoord.Distance(center, n)));
            // A negative offset wraps around: direction 1 turned by -3 is direction 4.
            Assert.Equal(HexCoord.Neighbor(center, 4), HexCoord.Neighbor(center, 1, -3));
        }

        [Fact]
        public void RoundingKeepsTheCubeConstraint()
        {
            // Each part rounded alone gives (0, 0, -1); the part with the largest error is rebuilt.
            HexCoord rounded = FractionalHexCoord.HexRound(new FractionalHexCoord(0.4, 0.4, -0.8));
            // q and r tie at an error of 0.4, and the expected result shows r is the part rebuilt,
            // as -q - s = 0 - (-1) = 1.
            Assert.Equal(new HexCoord(0, 1, -1), rounded);
            Assert.Equal(0, rounded.q + rounded.r + rounded.s);
        }

        [Fact]
        public void OffsetAndCubeCoordinatesRoundTripOnTheGrid()
        {
            var grid = new HexGrid<int>(5, 4);
            foreach (var item in grid.mapData)
            {
                Assert.Equal(item.offsetCoord, grid.CubeToOffset(item.coord));
                Assert.Same(item, grid.CoordToMapDataItem(item.coord));
            }
            // A corner has fewer neighbours than an inner hex, since the grid has no wrap.
            Assert.Equal(2, grid.mapData[0].neighbours.Count);
            // In odd-r offsets, row 1 at column 2 has all six neighbours inside the 5 by 4 grid.
            Assert.Equal(6, grid.OddRToMapDataItem(new OffsetCoord(2, 1)).neighbours.Count);
        }

        [Fact]
        public void LayoutMapsPixelsBackToTheirHex()
        {
            var layout = new Layout(Layout.pointy, new Point(1, 1), new Point(0, 0));
            var hex = new HexCoord(2, -1, -1);
            Point center = Layout.HexToPixel(layout, hex);
            Assert.Equal(hex, FractionalHexCoord.HexRound(Layout.PixelToHex(layout, center)));
            foreach (var corner in Layout.PolygonCorners(layout, hex))
            {
                double dx = corner.x - center.x, dy = corner.y - center.y;
                // With size (1, 1), every corner lies one unit from the hex center, to six decimal
                // places.
                Assert.Equal(1.0, System.Math.Sqrt(dx * dx + dy * dy), 6);
            }
        }
    }
}

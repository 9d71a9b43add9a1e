/*
 * Checks hex path finding on a 7 x 7 board whose column 3 is walled except in row 6. Each test
 * builds a fresh board with BoardWithWall and goes from (1,0) to (5,0) on opposite sides of the
 * wall. FindPathVector must detour through the gap, and with the gap closed must stop short of the
 * target. Dijkstra, using the same distance function, must find the same 13-hex route.
 */
using System.Linq;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.PathFinderUtil;
using Elrizo.Legends.Model.Game;
using UnityEngine;
using Xunit;

namespace Legends.Tests
{
    /// <summary>
    /// xUnit runs test classes in one collection one after another, never in parallel.
    /// </summary>
    [Collection("Engine resources")]
    public class PathFinding
    {
        // A 7 x 7 board with a wall in column 3 from row 0 to row 5; only row 6 is open.
        private static HexBoard BoardWithWall()
        {
            var board = new HexBoard(new Vector2(1, 1), Vector2.zero, 7, 7);
            for (int row = 0; row < 6; row++)
            {
                // OffsetCoord takes the column first, so each pass blocks one row of column 3.
                board.GetHexItem(new OffsetCoord(3, row)).data.isPassable = false;
            }
            return board;
        }

        [Fact]
        public void PathGoesAroundTheWall()
        {
            var board = BoardWithWall();
            var start = board.GetHexItem(new OffsetCoord(1, 0));
            var target = board.GetHexItem(new OffsetCoord(5, 0));

            var path = PathfindingUtil.Inst.FindPathVector(start, target);

            Assert.Same(target, path.Last());
            Assert.All(path, hex => Assert.True(hex.data.isPassable));
            // Each neighbouring pair is one hex apart, so the path never jumps over the wall.
            Assert.All(path.Zip(path.Skip(1)), step => Assert.Equal(1, HexCoord.Distance(step.First.coord, step.Second.coord)));
            // 6 steps down to the gap and 7 back up (the wall's shifted odd rows cost one more);
            // the straight line would be 4.
            Assert.Equal(13, path.Count);
        }

        [Fact]
        public void ClosedOffTargetGivesThePathThatGetsClosest()
        {
            var board = BoardWithWall();
            // Blocking the last gap cuts the board in two, so the target can't be reached.
            board.GetHexItem(new OffsetCoord(3, 6)).data.isPassable = false;
            var start = board.GetHexItem(new OffsetCoord(1, 0));
            var target = board.GetHexItem(new OffsetCoord(5, 0));

            var path = PathfindingUtil.Inst.FindPathVector(start, target);

            Assert.DoesNotContain(target, path);
            // The path still moves toward the target and stops three hexes away from it.
            Assert.Equal(3, HexCoord.Distance(path.Last().coord, target.coord));
        }

        [Fact]
        public void DijkstraCostsEveryReachableHex()
        {
            var board = BoardWithWall();
            var dijkstra = new Dijkstra<GameHexGridItemData>(100, PathfindingUtil.Inst.Distance);
            var start = board.GetHexItem(new OffsetCoord(1, 0));
            dijkstra.Calculate(start);

            var target = board.GetHexItem(new OffsetCoord(5, 0));
            Assert.Equal(13, dijkstra.GetPath(target).Count);
            // Hexes within 2 steps of the start: the start itself is cost 0 and left out.
            var near = dijkstra.GetBetweenDistances(1, 3).ToList();
            Assert.All(near, hex => Assert.InRange(HexCoord.Distance(start.coord, hex.coord), 1, 2));
            // Wall hexes get no cost, so none of them show up in the range query.
            Assert.DoesNotContain(near, hex => !hex.data.isPassable);
        }
    }
}

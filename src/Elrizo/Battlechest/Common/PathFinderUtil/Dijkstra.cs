/*
 * Computes shortest path costs over a hex grid from one start tile, then answers path and range
 * queries from that result. Calculate fills totalSteps with each reachable tile's cheapest cost
 * and predecessor, using a binary heap as the fringe and the supplied distance function as edge
 * cost; a tile is entered only if it is passable and active. GetPath and GetBetweenDistances read
 * totalSteps, so they reflect the latest Calculate call. Timing and counters are kept for
 * profiling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Utils;

namespace Elrizo.Battlechest.Common.PathFinderUtil
{

    public class Dijkstra<T> where T : GameHexGridItemData
    {

        /// <summary>
        /// Edge cost between two tiles; GetPath also uses it to find the reached tile nearest an
        /// unreached destination.
        /// </summary>
        private readonly Func<HexGridItem<T>, HexGridItem<T>, int> _distance;
        BinaryHeap<HexGridItem<T>> queue = new BinaryHeap<HexGridItem<T>>(100);

        public HexGridItem<T> source;
        public struct PathStep
        {
            public HexGridItem<T> node;
            public HexGridItem<T> lastStep;
            public double totalCost;
        }
        public Stopwatch stopwatch = new Stopwatch();
        public HashSet<HexGridItem<T>> exploredHexes = new HashSet<HexGridItem<T>>();
        Dictionary<HexGridItem<T>, PathStep> totalSteps;
        public int nodesEvaluated;
        /// <summary>
        /// Not reset by Calculate, so it holds the largest fringe seen across all calls.
        /// </summary>
        public int maxFringeSize;
        public bool isProfiling;
        public double lastTimeToCalculate;
        public Dijkstra(int initialCapacity, Func<HexGridItem<T>, HexGridItem<T>, int> distance)
        {
            _distance = distance;
            totalSteps = new Dictionary<HexGridItem<T>, PathStep>(initialCapacity);
            isProfiling = true;
        }

        public void Calculate(HexGridItem<T> start)
        {
            stopwatch.Reset();
            stopwatch.Start();
            source = start;
            totalSteps.Clear();
            queue.Clear();
            exploredHexes.Clear();
            nodesEvaluated = 0;

            queue.Add(start, 0);
            PathStep step = new PathStep
            {
                node = start,
                lastStep = null,
                totalCost = 0
            };
            totalSteps[start] = step;

            while (!queue.isEmpty)
            {
                nodesEvaluated++;
                HexGridItem<T> currentNode = queue.Remove();
                PathStep stepToCurrentNode = totalSteps[currentNode];
                exploredHexes.Add(currentNode);
                maxFringeSize = System.Math.Max(maxFringeSize, queue.numberOfItems);

                foreach (HexGridItem<T> neighbour in currentNode.neighbours)
                {
                    if (CanReachTarget(currentNode, neighbour))
                    {
                        double distance = stepToCurrentNode.totalCost + _distance(currentNode, neighbour);
                        // Records the neighbour when it is new or reached more cheaply. A tile may
                        // be queued again after a cheaper route is found, and each removal expands
                        // it with the best cost stored at that time.
                        if (!totalSteps.TryGetValue(neighbour, out step) || distance < step.totalCost)
                        {
                            step.totalCost = distance;
                            step.node = neighbour;
                            step.lastStep = currentNode;
                            totalSteps[neighbour] = step;
                            // The heap takes an integer priority, so the cost is scaled by 1000
                            // and truncated: cost 7 becomes 7000.
                            queue.Add(neighbour, (uint)(distance * 1000));
                        }
                    }
                }
            }

            stopwatch.Stop();
            lastTimeToCalculate = stopwatch.Elapsed.TotalSeconds;
            SROptions.Current.DefaultContainer.UpdatedDijkstraInfo();
        }
        public List<HexGridItem<T>> GetPath(HexGridItem<T> destination)
        {
            PathStep step;
            // If the destination was never reached, the path leads instead to the recorded tile
            // with the smallest distance to it.
            if (!totalSteps.TryGetValue(destination, out step))
            {
                step =  totalSteps.Values.MinBy(candidate => _distance(destination, candidate.node));
            }
            List<HexGridItem<T>> path = new List<HexGridItem<T>>();
            // Walks predecessors back to the start, whose lastStep is null; the start is left out,
            // so asking for the start itself gives an empty list.
            while (step.lastStep != null)
            {
                path.Add(step.node);
                step = totalSteps[step.lastStep];
            }
            path.Reverse();
            return path;
        }
        private static bool CanReachTarget(HexGridItem<T> tile1, HexGridItem<T> tile2)
        {
            return tile2.data.isPassable && tile2.isActive ;
        }

        /// <summary>
        /// Yields reached tiles whose total cost c satisfies minDistance &lt;= c &lt;
        /// maxDistanceExclusive, in the dictionary's enumeration order; the start, at cost 0, is
        /// included when minDistance is 0 or less.
        /// </summary>
        public IEnumerable<HexGridItem<T>> GetBetweenDistances(int minDistance, int maxDistanceExclusive)
        {
            foreach (PathStep step in totalSteps.Values) {
                 if (step.totalCost >= minDistance && step.totalCost < maxDistanceExclusive) {
                     yield return step.node;
                 }
            }
        }
    }
}

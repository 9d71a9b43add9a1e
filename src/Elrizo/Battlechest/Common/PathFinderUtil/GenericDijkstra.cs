/*
 * Runs the same shortest-path search as the hex version, but over any node type: the caller
 * supplies the edge cost, a neighbour lister and a reachability test. Calculate starts from one
 * node and stores each reached node's cheapest total cost and predecessor in totalSteps. GetPath,
 * GetDistance and GetBetweenDistances read only that table, so they answer for the most recent
 * start. Edge costs are floats here, summed as doubles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Utils;

namespace Elrizo.Battlechest.Common.PathFinderUtil
{
    public class GenericDijkstra<T>
    {
        private readonly Func<T, T, float> _distance;
        private readonly Func<T, IEnumerable<T>> _neighbours;
        /// <summary>
        /// Called for each (current, neighbour) pair; a false result keeps the neighbour off this
        /// route.
        /// </summary>
        private readonly Func<T, T, bool> _canReach;
        BinaryHeap<T> queue = new BinaryHeap<T>(100);
        public T source;
        public struct PathStep
        {
            public T node;
            public T lastStep;
            public double totalCost;
        }
        public Stopwatch stopwatch = new Stopwatch();
        public HashSet<T> exploredNodes = new HashSet<T>();
        Dictionary<T, PathStep> totalSteps;
        public int nodesEvaluated;
        /// <summary>
        /// Kept across Calculate calls, since Calculate does not reset it.
        /// </summary>
        public int maxFringeSize;
        public bool isProfiling;
        public double lastTimeToCalculate;
        public GenericDijkstra(int initialCapacity, Func<T, T, float> distance, Func<T, IEnumerable<T>> neighbours, Func<T, T, bool> canReach)
        {
            _distance = distance;
            _neighbours = neighbours;
            _canReach = canReach;
            totalSteps = new Dictionary<T, PathStep>(initialCapacity);
            isProfiling = true;
        }

        public void Calculate(T start)
        {
            stopwatch.Reset();
            stopwatch.Start();
            source = start;
            totalSteps.Clear();
            queue.Clear();
            exploredNodes.Clear();
            nodesEvaluated = 0;

            queue.Add(start, 0);
            PathStep step = new PathStep
            {
                node = start,
                lastStep = default(T),
                totalCost = 0
            };
            totalSteps[start] = step;

            while (!queue.isEmpty)
            {
                nodesEvaluated++;
                T currentNode = queue.Remove();
                PathStep stepToCurrentNode = totalSteps[currentNode];
                exploredNodes.Add(currentNode);
                maxFringeSize = Math.Max(maxFringeSize, queue.numberOfItems);

                foreach (T neighbour in _neighbours(currentNode))
                {
                    if (_canReach(currentNode, neighbour))
                    {
                        double distance = stepToCurrentNode.totalCost + _distance(currentNode, neighbour);
                        if (!totalSteps.TryGetValue(neighbour, out step) || distance < step.totalCost)
                        {
                            step.totalCost = distance;
                            step.node = neighbour;
                            step.lastStep = currentNode;
                            totalSteps[neighbour] = step;
                            // Priority is the cost times 1000, truncated to an unsigned integer: a
                            // cost of 2.5 becomes 2500, and costs that differ by less than 0.001
                            // may share a priority.
                            queue.Add(neighbour, (uint)(distance * 1000));
                        }
                    }
                }
            }

            stopwatch.Stop();
            lastTimeToCalculate = stopwatch.Elapsed.TotalSeconds;
            SROptions.Current.DefaultContainer.UpdatedDijkstraInfo();
        }
        public List<T> GetPath(T destination)
        {
            PathStep step;
            // An unreached destination is replaced by the reached node closest to it under the
            // edge-cost function.
            if (!totalSteps.TryGetValue(destination, out step))
            {
                step =  totalSteps.Values.MinBy(candidate => _distance(destination, candidate.node));
            }
            List<T> path = new List<T>();
            // Collects nodes from the destination back to just after the start, then reverses, so
            // the list runs from the first step to the destination.
            while (step.lastStep != null)
            {
                path.Add(step.node);
                step = totalSteps[step.lastStep];
            }
            path.Reverse();
            return path;
        }
        /// <summary>
        /// Returns the stored total cost narrowed to float, or float.MaxValue when the node was not
        /// reached in the last Calculate.
        /// </summary>
        public float GetDistance(T destination)
        {
            PathStep step;
            if (totalSteps.TryGetValue(destination, out step))
            {
                return (float) step.totalCost;
            }
            return float.MaxValue;
        }

        public IEnumerable<T> GetBetweenDistances(float minDistance, float maxDistanceExclusive)
        {
            foreach (PathStep step in totalSteps.Values) {
                 if (step.totalCost >= minDistance && step.totalCost < maxDistanceExclusive) {
                     yield return step.node;
                 }
            }
        }
    }
}

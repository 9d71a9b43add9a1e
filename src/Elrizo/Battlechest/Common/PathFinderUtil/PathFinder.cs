using System.Collections.Generic;
using System.Linq;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;

namespace Elrizo.Battlechest.Common.PathFinderUtil {
    /// <summary>
    /// A* over the linked neighbour lists. A step is allowed only onto a tile that is passable and
    /// active.
    /// </summary>
    public static class PathFinder<T> where T : GameHexGridItemData {
        /// <summary>
        /// Let's perform A*. start is our source node, and destination is our target node.
        /// distance is a function which returns the distance between two nodes, and estimate is a function which returns
        /// an estimate of the distance between two nodes (commonly the shortest possible).
        ///
        /// If no path is possible, the path that got closest to the destination will be returned.
        /// </summary>
        public static Path<HexGridItem<T>> FindPath(HexGridItem<T> start,
            HexGridItem<T> destination,
            System.Func<HexGridItem<T>, HexGridItem<T>, int> distance,
            System.Func<HexGridItem<T>, HexGridItem<T>, int> estimate) {
            var closed = new HashSet<HexGridItem<T>>();
            // The priority is the cost so far plus the estimate to the destination. Paths with
            // equal priority come out in the order they were queued.
            var queue = new PriorityQueue<double, Path<HexGridItem<T>>>();

            queue.Enqueue(0, new Path<HexGridItem<T>>(start));

            // Non-null after the first dequeue, because the start path is always queued. The
            // method therefore never returns null.
            Path<HexGridItem<T>> bestPath = null;
            while (!queue.IsEmpty) {
                var path = queue.Dequeue();

                //Keep track of the path that got closest to the destination
                if (bestPath == null || HexCoord.Distance(path.LastStep.coord, destination.coord) <
                    HexCoord.Distance(bestPath.LastStep.coord, destination.coord)) {
                    bestPath = path;
                }

                //If we've tried this node, move on (this only works if you're not going to revisit a node with a totally different past)
                if (closed.Contains(path.LastStep)) continue;

                // HexGridItem does not override Equals, so this compares references. The
                // destination must be the same instance that sits in the grid.
                if (path.LastStep.Equals(destination)) return path;

                closed.Add(path.LastStep);

                foreach (var n in path.LastStep.neighbours) {
                    // A node can be queued several times. Only its first dequeue expands it; later
                    // entries hit the closed check.
                    if (!CanReachTarget(path.LastStep, n)) continue;

                    double d = distance(path.LastStep, n);
                    var newPath = path.AddStep(n, d);
                    queue.Enqueue(newPath.TotalCost + estimate(n, destination), newPath);
                }
            }

            // Reached only when the queue drains without touching the destination. A lone start
            // tile gives a one-step path.
            return bestPath;
        }

        /// <summary>
        /// Only the target tile is checked. The start tile is never tested, so a path can begin on
        /// an impassable or inactive tile.
        /// </summary>
        private static bool CanReachTarget(HexGridItem<T> tile1, HexGridItem<T> tile2) {
            return tile2.data.isPassable && tile2.isActive;
        }
    }

    /// <summary>
    /// A simple priority queue class.
    ///
    /// Note that this class is not thread safe at all.
    /// </summary>
    public class PriorityQueue<P, V> {
        /// <summary>
        /// Each priority key holds a FIFO queue, so equal priorities never overwrite each other.
        /// </summary>
        private readonly SortedDictionary<P, Queue<V>> list = new SortedDictionary<P, Queue<V>>();

        public void Enqueue(P priority, V value) {
            Queue<V> q;
            if (!list.TryGetValue(priority, out q)) {
                q = new Queue<V>();
                list.Add(priority, q);
            }

            q.Enqueue(value);
        }

        /// <summary>
        /// Throws InvalidOperationException from First() when empty. Check IsEmpty before calling.
        /// </summary>
        public V Dequeue() {
            var pair = list.First();
            var v = pair.Value.Dequeue();

            // Empty buckets must be removed, or IsEmpty would stay false and First() would return
            // an empty queue.
            if (pair.Value.Count == 0) {
                list.Remove(pair.Key);
            }

            return v;
        }

        public bool IsEmpty {
            get { return !list.Any(); }
        }

        public void Clear() {
            list.Clear();
        }
    }
}

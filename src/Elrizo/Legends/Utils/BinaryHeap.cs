using Elrizo.Battlechest.Common.PathFinderUtil;

namespace Elrizo.Legends.Utils {
    /// <summary>
    /// Min-priority queue for the path searches: Remove returns the item with the lowest
    /// priority. Adding an item that is still queued moves it to the new priority.
    /// </summary>
    public class BinaryHeap<T> : DMinHeap<uint, T> {
        public BinaryHeap(int capacity) : base(2) {
            heap.Capacity = capacity;
        }

        public bool isEmpty => Count == 0;

        public int numberOfItems => Count;

        public void Add(T item, uint priority) {
            if (Contains(item)) {
                ChangeKey(item, priority);
            } else {
                Insert(priority, item);
            }
        }

        public T Remove() {
            return Pop().Value;
        }
    }
}

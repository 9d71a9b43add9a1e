using System;
using System.Collections.Generic;

namespace Elrizo.Battlechest.Common.PathFinderUtil {
    /// <summary>
    /// A heap in which every node has up to d children, stored in one list. itemToIndex finds an
    /// item's slot, so each item can be in the heap once. The subclasses decide the order.
    /// </summary>
    public abstract class DHeap<TKey, TValue> where TKey : IComparable<TKey> {
        protected readonly List<KeyValuePair<TKey, TValue>> heap = new List<KeyValuePair<TKey, TValue>>();
        protected readonly Dictionary<TValue, int> itemToIndex = new Dictionary<TValue, int>();
        protected readonly int d;

        protected DHeap(int d) {
            this.d = d;
        }

        protected DHeap(IEnumerable<KeyValuePair<TKey, TValue>> collection, int d) : this(d) {
            foreach (var pair in collection) {
                Insert(pair.Key, pair.Value);
            }
        }

        public int Count => heap.Count;

        public bool Contains(TValue item) => itemToIndex.ContainsKey(item);

        public void Insert(TKey priority, TValue item) {
            heap.Add(new KeyValuePair<TKey, TValue>(priority, item));
            itemToIndex[item] = heap.Count - 1;
            PullUp(heap.Count - 1);
        }

        public KeyValuePair<TKey, TValue> Peek() => heap[0];

        public KeyValuePair<TKey, TValue> Pop() {
            var top = heap[0];
            Swap(0, heap.Count - 1);
            heap.RemoveAt(heap.Count - 1);
            itemToIndex.Remove(top.Value);
            if (heap.Count > 0) {
                PushDown(0);
            }
            return top;
        }

        public void Clear() {
            heap.Clear();
            itemToIndex.Clear();
        }

        public abstract void ChangeKey(TValue item, TKey priority);

        protected abstract void PushDown(int root);

        protected abstract void PullUp(int start);

        /// <summary>
        /// The first child of i, or -1 when i has none.
        /// </summary>
        protected int Left(int i) {
            int child = i * d + 1;
            return child < heap.Count ? child : -1;
        }

        /// <summary>
        /// The parent of i, or -1 for the root.
        /// </summary>
        protected int Parent(int i) {
            return i == 0 ? -1 : (i - 1) / d;
        }

        protected void Swap(int i, int j) {
            var tmp = heap[i];
            heap[i] = heap[j];
            heap[j] = tmp;
            itemToIndex[heap[i].Value] = i;
            itemToIndex[heap[j].Value] = j;
        }
    }
}

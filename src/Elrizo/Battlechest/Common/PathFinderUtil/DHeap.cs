/*
 * Max-ordered and min-ordered variants of a d-ary heap keyed by TKey, each supplying ChangeKey,
 * PushDown and PullUp over the base class's heap list and itemToIndex map. ChangeKey overwrites an
 * item's key in place and then restores order by sifting it toward the root or the leaves. The
 * direction depends on which way the key moved and which ordering the heap keeps.
 */
using System;
using System.Collections.Generic;

namespace Elrizo.Battlechest.Common.PathFinderUtil {
    /// <summary>
    /// Generic D-Ary max heap implementation.
    /// </summary>
    public class DMaxHeap<TKey, TValue> : DHeap<TKey, TValue> where TKey : IComparable<TKey> {
        public DMaxHeap(int d = 2) : base(d) { }

        public DMaxHeap(IEnumerable<KeyValuePair<TKey, TValue>> collection, int d = 2) : base(collection, d) { }

        public override void ChangeKey(TValue item, TKey priority) {
            int cur;
            // An item not in the heap is ignored rather than added.
            if(!itemToIndex.TryGetValue(item, out cur)) return;

            var cmp = heap[cur].Key.CompareTo(priority);

            heap[cur] = new KeyValuePair<TKey, TValue>(priority, item);

            // A negative cmp means the key grew, for example from 3 to 7. In a max heap larger
            // keys belong nearer the root, so the item moves up, and equal keys need no move.
            if(cmp < 0) {
                PullUp(cur);
            } else if(cmp > 0) {
                PushDown(cur);
            }
        }

        protected override void PushDown(int root) {
            int test;
            // Left returning -1 ends the loop once root has no children, and the d children sit at
            // consecutive indices starting at test.
            while((test = Left(root)) != -1) {
                var tput = root;
                for(var c = 0; c < d; c++) {
                    var child = test + c;
                    if(child >= heap.Count) break;

                    // The strict comparison means ties keep the current choice, so equal keys
                    // never cause a swap.
                    if(heap[tput].Key.CompareTo(heap[child].Key) < 0) { //Max heap
                        tput = child;
                    }
                }

                if(tput != root) {
                    Swap(tput, root);
                    root = tput;
                } else {
                    return;
                }
            }
        }

        protected override void PullUp(int start) {
            int next;
            while((next = Parent(start)) != -1) {
                if(heap[start].Key.CompareTo(heap[next].Key) > 0) { //Max heap
                    Swap(start, next);
                    start = next;
                } else {
                    return;
                }
            }
        }
    }

    public class DMinHeap<TKey, TValue> : DHeap<TKey, TValue> where TKey : IComparable<TKey> {
        public DMinHeap(int d = 2) : base(d) { }

        public DMinHeap(IEnumerable<KeyValuePair<TKey, TValue>> collection, int d = 2) : base(collection, d) { }

        public override void ChangeKey(TValue item, TKey priority) {
            int cur;
            if(!itemToIndex.TryGetValue(item, out cur)) return;

            var cmp = heap[cur].Key.CompareTo(priority);

            heap[cur] = new KeyValuePair<TKey, TValue>(priority, item);

            // This mirrors the max heap: here a grown key sinks toward the leaves, so a key raised
            // from 3 to 7 moves down below smaller children.
            if(cmp < 0) {
                PushDown(cur);
            } else if(cmp > 0) {
                PullUp(cur);
            }
        }

        protected override void PushDown(int root) {
            int test;
            while((test = Left(root)) != -1) {
                var tput = root;
                for(var c = 0; c < d; c++) {
                    var child = test + c;
                    if(child >= heap.Count) break;

                    if(heap[tput].Key.CompareTo(heap[child].Key) > 0) { //Min heap
                        tput = child;
                    }
                }

                if(tput != root) {
                    Swap(tput, root);
                    root = tput;
                } else {
                    return;
                }
            }
        }

        protected override void PullUp(int start) {
            int next;
            while((next = Parent(start)) != -1) {
                // Climbs while the item is smaller than its parent, and Parent returning -1 stops
                // it at the root.
                if(heap[start].Key.CompareTo(heap[next].Key) < 0) { //Min heap
                    Swap(start, next);
                    start = next;
                } else {
                    return;
                }
            }
        }
    }
}

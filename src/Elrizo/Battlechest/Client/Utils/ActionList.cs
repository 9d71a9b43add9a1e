/*
 * Runs a list of timed actions, one step per call. ActionNode holds the per-action flags that
 * ActionList.Update reads: isPaused holds back a start delay, isBlocking stops the walk,
 * isFinished ends and removes the node, and firstRun makes OnStart fire once before the first
 * Update. Actions are added with the push and insert methods, then driven by calling Update with
 * the frame's delta time. A static holder also keeps one priority queue of a concrete pathfinding
 * type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Battlechest.Client.Utils {
    public abstract class ActionNode {
        protected ActionList<ActionNode> ownerList;
        public bool isFinished;
        public bool isBlocking;
        public uint lanes;
        public float elapsed;
        public float duration;
        private float delay;
        private float delayCount;
        public bool isPaused;
        /// <summary>
        /// Setting a non-zero delay pauses the node and setting zero unpauses it; delayCount is not
        /// reset here, so time already counted carries over.
        /// </summary>
        public float Delay {
            get {
                return this.delay;
            }
            set {
                this.delay = value;
                this.isPaused = this.delay == 0 ? false : true;
            }
        }
        /// <summary>
        /// Adds dt to the running count and unpauses once it reaches the delay. Example: delay 0.5
        /// with dt 0.2 gives 0.2, 0.4, 0.6, so the third call unpauses; the node's first Update
        /// comes on the next list Update, since the paused branch does not call it.
        /// </summary>
        public void DelayBeforePlay (float dt) {
            this.delayCount += dt;
            if (this.delayCount >= this.delay) {
                this.isPaused = false;
            }
        }

        public abstract void Update (float dt);
        public abstract void OnStart ();
        public abstract void OnEnd ();

        /// <summary>
        /// Cleared by ActionList.Update just before OnStart, so OnStart runs once and only after
        /// any delay has passed.
        /// </summary>
        public bool firstRun = true;
    }

    public class ActionList<T> where T : ActionNode {
        private LinkedList<T> actions = new LinkedList<T> ();
        private float duration;
        private float timeElapsed;
        private float percentDone;
        private bool blocking;
        private uint lanes;
        /// <summary>
        /// Walks the list once from the head. A paused node adds dt to its delay, and a finished
        /// node is ended and removed. The walk stops at the first blocking node that is paused or
        /// unfinished, so non-blocking nodes let the nodes after them run in the same call.
        /// </summary>
        public void Update (float dt) {
            LinkedListNode<T> it = actions.First;

            while (it != null) {
                // Taken before Update, because Remove may unlink the current node and its Next
                // would then be lost.
                LinkedListNode<T> next = it.Next;
                T s = it.Value;
                if (!s.isPaused) {

                    if (s.firstRun) {
                        s.firstRun = false;
                        s.OnStart ();
                    }

                    s.Update (dt);
                    if (s.isFinished) {
                        // OnEnd runs in the same call in which Update set isFinished, and the node
                        // is removed before the walk moves on.
                        s.OnEnd ();
                        Remove (s);
                    } else if (s.isBlocking) {
                        return;
                    }
                } else {
                    s.DelayBeforePlay (dt);
                    if (s.isBlocking) {
                        return;
                    }
                }
                it = next;
            }
        }

        public void PushFront (T action) {
            actions.AddFirst (action);
        }
        public void PushBack (T action) {
            actions.AddLast (action);
        }
        public void InsertBefore (LinkedListNode<T> currentAction, T action) {
            actions.AddBefore (currentAction, action);
        }
        public void InsertAfter (LinkedListNode<T> currentAction, T action) {
            actions.AddAfter (currentAction, action);
        }

        /// <summary>
        /// Same as PushBack: appends at the tail.
        /// </summary>
        public void Insert (T action) {
            actions.AddLast (action);
        }

        //! Removes an action from the actions list
        public bool Remove (T action) {
            // Returns false when the action is not in the list; only the first matching entry is
            // removed.
            return actions.Remove (action);
        }

        //! gets the top most action on the actions list
        public T Begin () {
            // Throws NullReferenceException on an empty list, since First is null; check IsEmpty
            // first.
            return actions.First.Value;
        }

        //! gets the last action on the actions list
        public T End () {
            // Same precondition as Begin: the list must not be empty.
            return actions.Last.Value;
        }

        public bool IsEmpty () {
            return actions.Count == 0;
        }

        public float TimeLeft () {
            return 0;
        }

        public bool IsBlocking () {
            return true;
        }

        public int Count () {
            return actions.Count;
        }
    }
    public static class DummyFixGenerics {
        public static Common.PathFinderUtil.PriorityQueue<double, Common.PathFinderUtil.Path<Common.Hexes.HexGridItem<Common.Game.Gameboard.GameHexGridItemData>>> priorityQueue = new Common.PathFinderUtil.PriorityQueue<double, Common.PathFinderUtil.Path<Common.Hexes.HexGridItem<Common.Game.Gameboard.GameHexGridItemData>>> ();
    }
}

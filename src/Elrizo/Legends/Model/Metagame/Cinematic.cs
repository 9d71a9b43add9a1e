/*
 * Building blocks for scripted cinematics: each item is started with Run and then polled through
 * IsDone, and Cinematic.run walks its items in order, yielding once per poll until each one
 * reports done. Leaf items wait on time, on C# delegates or on MoonSharp Lua closures. Composite
 * items (parallel, sequence, conditional, loop, Lua-generated wrap, nested cinematic) drive their
 * children through the same two calls. Several of them do real work inside IsDone, such as
 * starting the next child, restarting a loop body or stepping a nested cinematic, so progress
 * depends on IsDone being polled. Run also resets items so they can be run again.
 */
using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using UnityEngine;
using System.Collections;

namespace Elrizo.Legends.Model.Metagame
{
    



    //Cinematics
    public class CinematicItemLuaWaitUntil : CinematicItem
    {
        Closure closure;

        public CinematicItemLuaWaitUntil(Closure closure)
        {
            this.closure = closure;


        }

        public void Run(CinematicManager manager) { }
        /// <summary>
        /// Calls the Lua function with no arguments on every poll and finishes once its result's
        /// Boolean is true.
        /// </summary>
        public bool IsDone() { return closure.Call().Boolean; }
    }

    public class CinematicWaitTime : CinematicItem
    {
        private float waitTime;
        private float waitUntil;
        public CinematicWaitTime(float waitTime)
        {
            this.waitTime = waitTime;
        }

        public void Run(CinematicManager manager)
        {
            // The deadline is fixed when Run is called, so running the item again, as a loop does,
            // starts a fresh wait; with waitTime 2 started at time 10, polls report done only
            // after time 12.
            waitUntil = Time.time + waitTime;
        }

        public bool IsDone()
        {
            return Time.time > waitUntil;
        }
    }

    public class CinematicItemWaitUntil : CinematicItem
    {
        Func<bool> isDoneFunction;
        Action<CinematicManager> runAction;

        /// <summary>
        /// Without a run action, Run does nothing and only the predicate decides completion.
        /// </summary>
        public CinematicItemWaitUntil(Func<bool> isDoneFunction) : this(isDoneFunction, null) { }

        public CinematicItemWaitUntil(Func<bool> isDoneFunction, Action<CinematicManager> runAction)
        {
            this.isDoneFunction = isDoneFunction;
            this.runAction = runAction;
        }

        public void Run(CinematicManager manager)
        {
            if (runAction != null) runAction(manager);
        }
        public bool IsDone()
        {
            return isDoneFunction();
        }
    }

    public class CinematicItemWaitUntilWithData<T> : CinematicItem
    {
        Func<CinematicItemWaitUntilWithData<T>, bool> isDoneFunction;
        Action<CinematicItemWaitUntilWithData<T>, CinematicManager> runAction;
        /// <summary>
        /// Both callbacks receive the item itself, so they can keep state in data between Run and
        /// the polls.
        /// </summary>
        public T data;

        public CinematicItemWaitUntilWithData(Func<CinematicItemWaitUntilWithData<T>, bool> isDoneFunction) : this(isDoneFunction, null) { }

        public CinematicItemWaitUntilWithData(Func<CinematicItemWaitUntilWithData<T>, bool> isDoneFunction, Action<CinematicItemWaitUntilWithData<T>, CinematicManager> runAction)
        {
            this.isDoneFunction = isDoneFunction;
            this.runAction = runAction;
        }

        public void Run(CinematicManager manager)
        {
            if (runAction != null) runAction(this, manager);
        }
        public bool IsDone()
        {
            return isDoneFunction(this);
        }
    }

    public class CinematicItemLuaInstant : CinematicItem
    {
        Closure closure;

        public CinematicItemLuaInstant(Closure closure)
        {
            this.closure = closure;
        }

        public void Run(CinematicManager manager)
        {
            // Passes the manager to the Lua function; because IsDone is always true, Cinematic.run
            // moves on to the next item without yielding.
            closure.Call(manager);
        }
        public bool IsDone() { return true; }
    }

    public class CinematicItemWithDelegate : CinematicItem
    {
        public bool isDone;
        public Action<CinematicManager, CinematicItemWithDelegate> callback;

        public CinematicItemWithDelegate(Action<CinematicManager, CinematicItemWithDelegate> callback)
        {
            this.callback = callback;
        }

        public void Run(CinematicManager manager)
        {
            // Reset before the callback runs, so that the callback, or a later caller such as the
            // timeout helper, can set isDone to true.
            isDone = false;
            callback(manager, this);
        }

        public bool IsDone()
        {
            return isDone;
        }
    }

    public class CinematicItemParallel : CinematicItem
    {
        private List<CinematicItem> items;
        public CinematicItemParallel(List<CinematicItem> items)
        {
            this.items = items;
        }

        public void Run(CinematicManager manager)
        {
            items.ForEach((obj) =>
            {
                obj.Run(manager);
            });
        }

        public bool IsDone()
        {
            // Every child is polled on each call with no early exit, because composite children
            // such as sequences and loops only advance inside IsDone.
            bool doneRes = true;
            foreach (var item in items)
            {
                var curDone = item.IsDone();
                doneRes = doneRes && curDone;
            }
            return doneRes;
        }
    }

    /// <summary>
    /// Runs its items one after another, starting the next item inside IsDone as soon as the
    /// current one finishes.
    /// </summary>
    public class CinematicItemSequence : CinematicItem
    {
        List<CinematicItem> items;
        int currentItemIndex = 0;
        CinematicManager manager;

        public CinematicItemSequence(List<CinematicItem> items)
        {
            this.items = items;
        }

        public void Run(CinematicManager manager)
        {
            currentItemIndex = 0;
            this.manager = manager;
            if (items.Count > 0)
            {
                items[0].Run(manager);
                currentItemIndex = 0;
            }
        }

        public bool IsDone()
        {
            if (items.Count == 0) return true;
            if (currentItemIndex >= items.Count) return true; //shouldn't happen
            if (!items[currentItemIndex].IsDone()) return false;
            currentItemIndex++;
            // Items that are already done right after Run are skipped within the same poll; for a
            // Lua instant followed by a one-second wait, the first poll starts the wait and
            // returns false.
            while (currentItemIndex < items.Count)
            {
                var nextItem = items[currentItemIndex];
                nextItem.Run(manager);
                if (!nextItem.IsDone()) return false;
                else currentItemIndex++;
            }
            return true;
        }

    }

    public class CinematicItemConditional : CinematicItem
    {
        Func<bool> condition;
        CinematicItem trueAction, falseAction;
        CinematicItem choosenItem;

        public CinematicItemConditional(Func<bool> condition, CinematicItem trueAction, CinematicItem falseAction)
        {
            this.condition = condition;
            this.trueAction = trueAction;
            this.falseAction = falseAction;
        }

        public void Run(CinematicManager manager)
        {
            // The condition is read when Run is called, not when the item is built; a null branch
            // counts as done at once.
            bool condFuncRes = condition();
            choosenItem = condFuncRes ? trueAction : falseAction;
            if (choosenItem != null)
            {
                choosenItem.Run(manager);
            }
        }

        public bool IsDone()
        {
            return choosenItem == null || choosenItem.IsDone();
        }
    }

    public class CinematicWhile : CinematicItem
    {
        Func<bool> condition;
        CinematicItem action;
        CinematicItem runningItem = null;
        CinematicManager manager;

        public CinematicWhile(Func<bool> condition, CinematicItem action)
        {
            this.condition = condition;
            this.action = action;
        }

        public void Run(CinematicManager manager)
        {
            this.manager = manager;
            bool condFuncRes = condition();
            runningItem = condFuncRes ? action : null;
            if (runningItem != null)
            {
                runningItem.Run(manager);
            }
        }

        public bool IsDone()
        {
            // A loop whose condition was false at the start is done at once.
            if (runningItem == null) return true;
            if (!runningItem.IsDone()) return false;
            // Running again rechecks the condition and restarts the same action item, which must
            // reset itself in Run; with a condition that is true twice, the body runs twice and
            // the third check ends the loop.
            Run(manager);
            return runningItem == null;
        }
    }

    public class CinematicItemWrap : CinematicItem
    {
        readonly Closure generator;
        CinematicItem cinematicItem;
        bool generated;

        public CinematicItemWrap(Closure generator)
        {
            this.generator = generator;
        }

        public void Run(CinematicManager manager)
        {
            if (!generated)
            {
                // The Lua generator is called once per run and its result is converted to a
                // CinematicItem; a null result counts as done.
                cinematicItem = generator.Call().ToObject<CinematicItem>();
                generated = true;
            }

            if (cinematicItem != null)
            {
                cinematicItem.Run(manager);
            }
        }

        public bool IsDone()
        {
            bool isDone = (cinematicItem == null || cinematicItem.IsDone());
            if (isDone)
            {
                // Dropping the finished item makes the next Run call the generator again, so each
                // pass of a loop gets a fresh item.
                generated = false;
                cinematicItem = null;
            }
            return isDone;
        }
    }
    
    public class CinematicItemNested : CinematicItem
    {
        private readonly Func<Cinematic> cinematicProvider;
        private IEnumerator currentCinematic;

        public CinematicItemNested(Func<Cinematic> cinematicProvider)
        {
            this.cinematicProvider = cinematicProvider;
        }

        public void Run(CinematicManager manager)
        {
            // A nested cinematic is created only when none is active, so calling Run again does
            // not restart one that is in progress.
            if (currentCinematic == null)
            {
                currentCinematic = cinematicProvider().run(manager);
            }
        }

        public bool IsDone()
        {
            // Each poll steps the nested cinematic once, so its first item starts here on the
            // first poll rather than in Run; once it is exhausted it is cleared, and the next Run
            // starts over.
            var res = currentCinematic.MoveNext();
            if (!res)
            {
                currentCinematic = null;
            }

            return !res;
        }
    }

    // Classes

    public class Cinematic
    {
        public List<CinematicItem> items;
        public string name;
        public static float timeScaleMultiplier = 100.0f;

        /// <summary>
        /// Starts each item and yields once per poll until it reports done; items that are done
        /// right after Run take no yield.
        /// </summary>
        public System.Collections.IEnumerator run(CinematicManager manager)
        {
            foreach (var item in items)
            {
                item.Run(manager);
                while (!item.IsDone())
                {
                    yield return 0;
                }
            }
        }
    }
}

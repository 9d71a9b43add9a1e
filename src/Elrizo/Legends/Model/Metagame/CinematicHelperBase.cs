/*
 * Builds trees of cinematic items (parallel, sequence, looping, conditional and MoonSharp
 * closure-backed steps) and wraps a list of them into a Cinematic. Callers pass MoonSharp closures
 * and tables straight in. Random-selection, filtering and list-processing helpers, along with
 * Unity SendMessage wrappers, share the class. The attribute records a path string on classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using MoonSharp.Interpreter;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Model.Metagame
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CinematicHelperAttribute : Attribute
    {
        public string path;
    }

    public class CinematicHelperBase
    {
        // Semantics
        public Cinematic Cinematic(List<CinematicItem> cinematicItems)
        {
            return new Cinematic() 
            { 
                items = cinematicItems 
            };
        }

        public CinematicItem Parallel(List<CinematicItem> items)
        {
            return new CinematicItemParallel(items);
        }

        public CinematicItem Sequence(List<CinematicItem> items)
        {
            return new CinematicItemSequence(items);
        }

        public CinematicItem While(Func<bool> condition, CinematicItem action)
        {
            return new CinematicWhile(condition, action);
        }

        public CinematicItem Instant(Closure closure)
        {
            return new CinematicItemLuaInstant(closure);
        }
        
        public CinematicItem WaitUntil(Closure closure)
        {
            return new CinematicItemLuaWaitUntil(closure);
        }

        public CinematicItem Wrap(Closure closure)
        {
            return new CinematicItemWrap(closure);
        }

        // If Else
        public CinematicItem ConditionalIf(Func<bool> condition, CinematicItem trueAction)
        {
            // Passes null as the false branch, so only the true action is supplied.
            return new CinematicItemConditional(condition, trueAction, null);
        }

        public CinematicItem ConditionalIfElse(Func<bool> condition, CinematicItem trueAction, CinematicItem falseAction)
        {
            return new CinematicItemConditional(condition, trueAction, falseAction);
        }

        // Random
        public object RandomItem(IList list)
        {
            // The integer overload of Random.Range excludes its maximum, so the index runs from 0
            // to Count-1. An empty list yields index 0, which is out of range for it.
            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// if at least min items are available, process up to max of them
        /// return if list was processed
        /// </summary>
        protected bool ProcessList<T>(Table table)
        {
            // Settings come from named fields of the table. Missing fields fall back to the
            // defaults given: min 1, max int.MaxValue, random false, and no callbacks.
            var list = table.TableValue("list", (List<T>)null);
            var processItem = table.TableValue("processItem", (Action<T>)null);
            var processAll = table.TableValue("processAll", (Action<List<T>>)null);
            var min = table.TableValue("min", 1);
            var max = table.TableValue("max", int.MaxValue);
            var random = table.TableValue("random", false);
            // With min 2 and a one-item list, this returns false and neither callback runs.
            if (list.Count < min)
            {
                return false;
            }

            if (random)
            {
                // Later steps process the list in shuffled order, so max then takes a random
                // subset.
                list = list.Randomize().ToList();
            }

            List<T> itemsProcessed = new List<T>();
            // With 5 items and max 3, items 0 to 2 are processed, and processAll receives those 3.
            for (int i = 0; i < Math.Min(list.Count, max); i++)
            {
                T item = list[i];
                if (processItem != null)
                {
                    processItem(item);
                }

                itemsProcessed.Add(item);
            }

            // processAll runs only after every per-item call has finished.
            if (processAll != null)
            {
                processAll(itemsProcessed);
            }


            // This returns true even when max is 0 and no item was processed.
            return true;
        }


        public float RandomFloat()
        {
            return Random.Range(0f, 1f);
        }

        public bool RandomChance(float chance)
        {
            // A chance of 0.25 returns true about a quarter of the time.
            return Random.Range(0f, 1f) < chance;
        }

        public List<T> Filter<T>(List<T> originList, Func<T, bool> filter)
        {
            return originList.Where(filter).ToList();
        }


        public IList RandomItemN(IList list, int n)
        {
            // Removal works on a copy, so the input list keeps its items. The survivors keep their
            // original order, and an n at or above Count returns the full copy.
            ArrayList resultList = new ArrayList(list);
            while (resultList.Count > n)
            {
                int randomIndex = Random.Range(0, resultList.Count);
                resultList.RemoveAt(randomIndex);
            }

            return resultList;
        }

        public bool InList(IList list, object o)
        {
            return list.Contains(o);
        }

        public void SendMessage(GameObject target, string methodName, object option)
        {
            // Unity calls the named method on every MonoBehaviour attached to the target.
            target.SendMessage(methodName, option);
        }

        public void SendMessage(GameObject target, string methodName)
        {
            target.SendMessage(methodName);
        }
    }
}

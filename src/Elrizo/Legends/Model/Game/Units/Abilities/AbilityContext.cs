/*
 * Stores named ability values in layered scopes. Each context holds its own entries and a parent,
 * and a read looks in the nearest context first, then climbs toward the root until the name is
 * found or the default is returned. Writes land in the current context unless it is read-only, in
 * which case they go to the parent. RootParent lets a chain be hung on top of another one, and
 * Clone flattens a chain into one parentless context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    [System.Diagnostics.DebuggerDisplay("Count = {contextData.Count}")]
    public class AbilityContext : IAbilityContext
    {
        /// <summary>
        /// Holds this level's entries only, each wrapped in an IValue so that one stored value can
        /// be read as an int, a float or an object.
        /// </summary>
        public IDictionary<string, IValue> contextData = new Dictionary<string, IValue>();
        private AbilityContext parent;
        private bool readOnly;

        public AbilityContext() : this(null)
        {
        }

        public AbilityContext(AbilityContext parent)
        {
            this.parent = parent;
        }

        public int GetInt(string id)
        {
            return this.GetInt(id, 0);
        }

        /// <summary>
        /// Only the root returns the default. An entry found at any level wins, even if its
        /// conversion yields 0; for example, GetInt("X", 5) returns 5 only when no level holds X.
        /// </summary>
        public int GetInt(string id, int defaultValue)
        {
            IValue contextValue = null;

            if (contextData.TryGetValue(id, out contextValue))
            {
                return contextValue.IntValue;
            }
            else if (this.parent != null)
            {
                return this.parent.GetInt(id, defaultValue);
            }
            else
            {
                return defaultValue;
            }
        }

        public float GetFloat(string id)
        {
            return this.GetFloat(id, 0);
        }

        public float GetFloat(string id, float defaultValue)
        {
            IValue contextValue = null;

            if (contextData.TryGetValue(id, out contextValue))
            {
                return contextValue.FloatValue;
            }
            else if (this.parent != null)
            {
                return this.parent.GetFloat(id, defaultValue);
            }
            else
            {
                return defaultValue;
            }
        }

        public object GetObject(string id)
        {
            return this.GetObject(id, null);
        }

        public object GetObject(string id, object defaultValue)
        {
            IValue contextValue = null;

            if (contextData.TryGetValue(id, out contextValue))
            {
                return contextValue.ObjectValue;
            }
            else if (this.parent != null)
            {
                return this.parent.GetObject(id, defaultValue);
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// On a read-only context the write goes to the parent instead, and it is dropped when
        /// there is no parent. A later write with the same key replaces the entry.
        /// </summary>
        public void SetInt(string id, int value)
        {
            if (!readOnly)
            {
                contextData[id] = new IntValueData(value);
            }
            else
            {
                if (this.parent != null)
                {
                    this.parent.SetInt(id, value);
                }
            }
        }

        public void SetFloat(string id, float value)
        {
            if (!readOnly)
            {
                contextData[id] = new FloatValueData(value);
            }
            else
            {
                if (this.parent != null)
                {
                    this.parent.SetFloat(id, value);
                }
            }
        }

        public void SetObject(string id, object value)
        {
            if (!readOnly)
            {
                contextData[id] = new ObjectValueData(value);
            }
            else
            {
                if (this.parent != null)
                {
                    this.parent.SetObject(id, value);
                }
            }
        }

        /// <summary>
        /// Unlike the setters, a removal on a read-only context is not passed to the parent; it
        /// does nothing. Only this level's entry goes, so a parent's value with the same key
        /// becomes visible again.
        /// </summary>
        public void Remove(string id)
        {
            if (!readOnly)
            {
                contextData.Remove(id);
            }
        }

        public AbilityContext Parent
        {
            get => parent;
            set => parent = value;
        }

        /// <summary>
        /// The getter walks up to the topmost context. The setter replaces that context's parent,
        /// so the whole chain gains a new ancestor above its old root.
        /// </summary>
        public AbilityContext RootParent
        {
            get => this.parent != null ? this.parent.RootParent : this;
            set => RootParent.parent = value;
        }

        public bool ReadOnly { get => readOnly; set => readOnly = value; }

        public void DebugString(StringBuilder builder)
        {
            var level = 0;
            var ctx = this;

            var alreadyUsedKeys = new HashSet<string>();


            while (ctx != null)
            {
                builder.AppendFormat("Level {0}\n", level);
                foreach (var kv in ctx.contextData)
                {
                    // A key already seen at a nearer level gets a * here, which marks the entry as
                    // shadowed.
                    var keyOverriden = alreadyUsedKeys.Contains(kv.Key) ? "*" : "";
                    var valueString = kv.Value.ToString();

                    if (kv.Value is ObjectValueData objData)
                    {
                        // Lists are printed item by item, and a null item adds nothing after its
                        // bar, so [a, null, b] shows as |a||b.
                        if (objData.ObjectValue is IList list)
                        {
                            valueString = "";
                            foreach (var item in list)
                            {
                                valueString += "|" + (item != null ? item.ToString() : null);
                            }
                        }
                    }

                    builder.AppendFormat("\t{0}{1} = {2}\n", kv.Key, keyOverriden, valueString);
                    alreadyUsedKeys.Add(kv.Key);
                }

                ctx = ctx.Parent;
                level++;
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            DebugString(builder);
            return builder.ToString();
        }

        /// <summary>
        /// Returns true once a parent turns up that was already visited. A context joins the set
        /// one pass after it is reached, so a context that is its own parent is caught on the
        /// following pass.
        /// </summary>
        public bool CheckLoop()
        {
            var all = new HashSet<AbilityContext>();
            all.Add(this);

            var ctx = this;
            while (ctx.parent != null)
            {
                if (all.Contains(ctx.parent))
                {
                    return true;
                }

                all.Add(ctx);
                ctx = ctx.parent;
            }

            return false;
        }

        /// <summary>
        /// Reads the levels from this one upward and skips any key already taken from a nearer
        /// level, so each key keeps its visible value. The copy is not read-only.
        /// </summary>
        public AbilityContext Clone()
        {
            AbilityContext newContext = new AbilityContext();

            var ctx = this;
            while (ctx != null)
            {
                foreach (var value in ctx.contextData)
                {
                    if (!newContext.contextData.ContainsKey(value.Key))
                    {
                        newContext.contextData[value.Key] = value.Value;
                    }
                }

                ctx = ctx.parent;
            }

            return newContext;
        }

        /// <summary>
        /// Empties this level only; parents keep their entries.
        /// </summary>
        public void Clear()
        {
            this.contextData.Clear();
        }
    }
}

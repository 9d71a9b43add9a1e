/*
 * Registers MoonSharp conversions that affect every script in the process. When MoonSharp must
 * hand a Lua function to CLR code that expects a Func or Action of a given shape, the
 * RegisterSimple methods turn it into a delegate that calls the Lua closure. RegisterDictionary
 * exposes a Dictionary type to Lua through DictionaryDescriptor, which lets dot access reach
 * elements through a leading underscore. Each call covers only the exact generic types given.
 * Every delegate or dictionary signature that scripts use therefore needs its own registration
 * before the conversion happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Scripts
{
    public static class ScriptHelper
    {
        public static void RegisterSimpleFunc<T>()
        {
            // Each call of the delegate runs the closure with no arguments and converts the
            // returned value to T with ToObject. A failed conversion shows up when the delegate is
            // invoked, not at registration.
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function,
                typeof(Func<T>), v =>
                {
                    Closure closure = v.Function;
                    return new Func<T>(() =>
                    {
                        var dyn = closure.Call();
                        return dyn.ToObject<T>();
                    });
                });
        }

        public static void RegisterSimpleFunc<T1, TResult>()
        {
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function,
                typeof(Func<T1, TResult>), v =>
                {
                    Closure closure = v.Function;
                    return new Func<T1, TResult>((p1) =>
                    {
                        // MoonSharp converts p1 from a CLR value to a Lua value before the closure
                        // runs.
                        var dyn = closure.Call(p1);
                        return dyn.ToObject<TResult>();
                    });
                });
        }

        public static void RegisterSimpleFunc<T1, T2, TResult>()
        {
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function,
                typeof(Func<T1, T2, TResult>), v =>
                {
                    Closure closure = v.Function;
                    return new Func<T1, T2, TResult>((p1, p2) =>
                    {
                        var dyn = closure.Call(p1, p2);
                        return dyn.ToObject<TResult>();
                    });
                });
        }

        public static void RegisterSimpleAction<T>()
        {
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function,
                typeof(Action<T>), v =>
                {
                    Closure closure = v.Function;
                    // Any values the Lua function returns are discarded.
                    return new Action<T>((p) => { closure.Call(p); });
                });
        }

        public static void RegisterSimpleAction<T1, T2>()
        {
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function,
                typeof(Action<T1, T2>), v =>
                {
                    Closure closure = v.Function;
                    return new Action<T1, T2>((p1, p2) => { closure.Call(p1, p2); });
                });
        }

        public static void RegisterSimpleAction()
        {
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function,
                typeof(Action), v =>
                {
                    Closure closure = v.Function;
                    return new Action(() => { closure.Call(); });
                });
        }
        
        public static void RegisterDictionary<TKey, TValue>()
        {
            // Register once for each key and value type pair, for example
            // RegisterDictionary<string, int>() for Dictionary<string, int>. Other dictionary
            // types are not covered by that call.
            UserData.RegisterType<Dictionary<TKey, TValue>>(new DictionaryDescriptor(typeof(Dictionary<TKey, TValue>)));
        }

        /// <summary>
        /// A standard descriptor for a dictionary type whose only change is mapping
        /// underscore-prefixed dot names to element access.
        /// </summary>
        class DictionaryDescriptor : StandardUserDataDescriptor
        {
            public DictionaryDescriptor(Type type) : base(type, InteropAccessMode.Default)
            {
            }

            public override DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
            {
                // With dot or colon access, a leading underscore selects a dictionary element. For
                // example, d._gold reads key "gold". Any other name is resolved as a member.
                if (isDirectIndexing)
                {
                    string key = index.String;
                    if (key.StartsWith("_"))
                    {
                        // it's an element access
                        index = DynValue.NewString(key.Substring(1));
                        // Clearing isDirectIndexing makes the base descriptor treat the stripped
                        // name as a dictionary key rather than a member name. As a result, a real
                        // member whose name starts with an underscore cannot be reached with dot
                        // access.
                        isDirectIndexing = false;
                    }
                }

                return base.Index(script, obj, index, isDirectIndexing);
            }

            public override bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing)
            {
                // Mirrors Index for writes: d._gold = 5 stores 5 under key gold. Bracket access
                // such as d["gold"] is not direct indexing and passes through unchanged.
                if (isDirectIndexing)
                {
                    string key = index.String;
                    if (key.StartsWith("_"))
                    {
                        // it's an element access
                        index = DynValue.NewString(key.Substring(1));
                        isDirectIndexing = false;
                    }
                }

                return base.SetIndex(script, obj, index, value, isDirectIndexing);
            }
        }
    }
}

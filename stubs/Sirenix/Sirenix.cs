// Stand-in for Sirenix Odin's inspector attribute and the collection helper that the game uses.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ReadOnlyAttribute : Attribute { }
}

namespace Sirenix.Utilities
{
    public static class HashSetExtensions
    {
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items) set.Add(item);
        }
    }
}

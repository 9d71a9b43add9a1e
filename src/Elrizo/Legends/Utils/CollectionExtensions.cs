using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.View.Utils.Random;

namespace Elrizo.Legends.Utils
{
    /// <summary>
    /// Helpers on sequences, lists and dictionaries. Random picks use the engine's shared random
    /// generator unless a RandomProvider is given, so seeded runs can replay them.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Exchanges the items at the two indices.
        /// </summary>
        public static void Swap<T>(this IList<T> list, int first, int second)
        {
            T tmp = list[first];
            list[first] = list[second];
            list[second] = tmp;
        }

        /// <summary>
        /// The value under key, or defaultValue when the key is absent.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The same for a Dictionary, which would otherwise match both this class and the
        /// framework's read-only dictionary version.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The item at index, or defaultValue when the index is outside the list.
        /// </summary>
        public static T GetValueOrDefault<T>(this IList<T> list, int index, T defaultValue = default(T))
        {
            return index >= 0 && index < list.Count ? list[index] : defaultValue;
        }

        /// <summary>
        /// The value under key; a new one is made and stored when the key is absent.
        /// </summary>
        public static TValue GetOrNew<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = new TValue();
                dictionary[key] = value;
            }
            return value;
        }

        /// <summary>
        /// Copies every entry of other into the dictionary; an entry of other replaces one with the
        /// same key.
        /// </summary>
        public static void MergeWith<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
        {
            foreach (var pair in other)
            {
                dictionary[pair.Key] = pair.Value;
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        public static bool IsEmpty<T>(this IEnumerable<T> items)
        {
            return !items.Any();
        }

        /// <summary>
        /// The items' texts joined with separator, e.g. "a|b|c".
        /// </summary>
        public static string ToStringArray<T>(this IEnumerable<T> items, string separator = ",")
        {
            return string.Join(separator, items);
        }

        /// <summary>
        /// Adds the item unless the collection holds it already.
        /// </summary>
        public static void AddIfMissing<T>(this ICollection<T> items, T item)
        {
            if (!items.Contains(item))
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Removes the item by moving the last item into its place, which is quick but does not
        /// keep the order. False when the list does not hold it.
        /// </summary>
        public static bool RemoveAsBag<T>(this List<T> list, T item)
        {
            int index = list.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            int last = list.Count - 1;
            list[index] = list[last];
            list.RemoveAt(last);
            return true;
        }

        /// <summary>
        /// Removes and returns the item at index by moving the last item into its place, which is
        /// quick but does not keep the order.
        /// </summary>
        public static T RemoveAsBagWithIndex<T>(this List<T> list, int index)
        {
            T item = list[index];
            int last = list.Count - 1;
            list[index] = list[last];
            list.RemoveAt(last);
            return item;
        }

        /// <summary>
        /// A copy of length items from index on.
        /// </summary>
        public static T[] SubArray<T>(this T[] array, int index, int length)
        {
            var result = new T[length];
            Array.Copy(array, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// The value under key, or null when the key is absent.
        /// </summary>
        public static TValue? GetNullableValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : struct
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : (TValue?)null;
        }

        /// <summary>
        /// True when both hold the same items as many times each, in any order.
        /// </summary>
        public static bool ScrambledEquals<T>(this IEnumerable<T> items, IEnumerable<T> other)
        {
            var counts = new Dictionary<T, int>();
            int nulls = 0;
            foreach (T item in items)
            {
                if (item == null) { nulls++; continue; }
                counts[item] = counts.GetValueOrDefault(item) + 1;
            }
            foreach (T item in other)
            {
                if (item == null) { nulls--; continue; }
                int count;
                if (!counts.TryGetValue(item, out count) || count == 0)
                {
                    return false;
                }
                counts[item] = count - 1;
            }
            return nulls == 0 && counts.Values.All(count => count == 0);
        }

        /// <summary>
        /// A list of count items that repeats the list from its start, e.g. a, b to five items
        /// gives a, b, a, b, a. Empty when the list is.
        /// </summary>
        public static List<T> ExtendRepeating<T>(this List<T> list, int count)
        {
            var result = new List<T>(count);
            for (int i = 0; i < count && list.Count > 0; i++)
            {
                result.Add(list[i % list.Count]);
            }
            return result;
        }

        /// <summary>
        /// The item with the smallest key; the first such item on a tie, default when empty.
        /// </summary>
        public static T MinBy<T>(this IEnumerable<T> items, Func<T, float> key)
        {
            T best = default(T);
            float bestKey = float.PositiveInfinity;
            bool found = false;
            foreach (T item in items)
            {
                float itemKey = key(item);
                if (!found || itemKey < bestKey)
                {
                    best = item;
                    bestKey = itemKey;
                    found = true;
                }
            }
            return best;
        }

        /// <summary>
        /// One item picked with equal chances, or default when there are none.
        /// </summary>
        public static T Random<T>(this IEnumerable<T> items)
        {
            var list = items as IList<T> ?? items.ToList();
            return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static T Random<T>(this IEnumerable<T> items, RandomProvider random)
        {
            var list = items as IList<T> ?? items.ToList();
            return list.Count == 0 ? default(T) : list[random.Next(0, list.Count)];
        }

        /// <summary>
        /// One item picked with chances in proportion to its weight; items weighing 0 or less are
        /// never picked. Default when nothing weighs more than 0.
        /// </summary>
        public static T GetRandomItem<T>(this IEnumerable<T> items, Func<T, float> weight)
        {
            var weighted = items.Select(item => new KeyValuePair<T, float>(item, weight(item)))
                .Where(pair => pair.Value > 0).ToList();
            float total = weighted.Sum(pair => pair.Value);
            if (weighted.Count == 0)
            {
                return default(T);
            }

            float roll = UnityEngine.Random.Range(0f, total);
            foreach (var pair in weighted)
            {
                if (roll < pair.Value)
                {
                    return pair.Key;
                }
                roll -= pair.Value;
            }
            return weighted[weighted.Count - 1].Key;
        }

        /// <summary>
        /// The items in a random order (Fisher-Yates), as a new sequence.
        /// </summary>
        public static IEnumerable<T> Randomize<T>(this IEnumerable<T> items)
        {
            var list = items.ToList();
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
            return list;
        }
    }
}

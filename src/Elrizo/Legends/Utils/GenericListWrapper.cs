using System.Collections;
using System.Collections.Generic;

namespace Elrizo.Legends.Utils
{
    /// <summary>
    /// Typed view over an untyped list, such as an object list built by an ability script. Reads
    /// and writes go straight to the wrapped list, so both see the same items.
    /// </summary>
    public class GenericListWrapper<T> : IList<T>
    {
        private readonly IList list;

        public GenericListWrapper(IList list)
        {
            this.list = list;
        }

        public T this[int index]
        {
            // The cast throws InvalidCastException for an item that is not a T, and a null item
            // throws when T is a value type.
            get => (T)list[index];
            set => list[index] = value;
        }

        public int Count => list.Count;

        public bool IsReadOnly => list.IsReadOnly;

        public void Add(T item)
        {
            list.Add(item);
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(T item)
        {
            return list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            list.Insert(index, item);
        }

        public bool Remove(T item)
        {
            // IList.Remove returns nothing, so the index is looked up first to report whether an
            // item was removed.
            int index = list.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            list.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Items are cast one by one as enumerated, so a wrong item throws only when reached.
            foreach (var item in list)
            {
                yield return (T)item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator hands out items uncast.
            return list.GetEnumerator();
        }
    }
}

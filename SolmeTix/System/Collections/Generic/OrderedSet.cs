/*
 * Pairs a list, which keeps insertion order and index access, with a HashSet that answers Contains
 * in constant time and rejects duplicates. Every mutating method updates both, so they hold the
 * same items. An item that is already present is refused, not moved. The IList and ICollection
 * members that return void call the bool-returning versions and drop the result, so a duplicate
 * passed to them is ignored without notice.
 */
using System.Collections;

namespace System.Collections.Generic
{
    /// <summary> Упорядоченное множество, которое сочетает преимущества
    /// хэш-таблиц (O(1) для операций c Contains) с доступом по индексу:
    /// Этот класс не является полноценным множеством, мы сознательно забыли 
    /// про операции с множествами (объединение, пересечение и тд).
    /// </summary>
    public class OrderedSet<T> : IList<T>, ICollection<T>
    {
        private readonly IList<T> _innerList;
        private readonly HashSet<T> _innerSet;

        public OrderedSet() : this(null)
        {
        }

        /// <summary>
        /// The given list becomes the storage and is not copied, so afterwards it should be changed
        /// only through this set. A list with repeated items throws, because the HashSet built from
        /// it comes out smaller than the list.
        /// </summary>
        public OrderedSet(IList<T> inner)
        {
            if (inner == null)
                inner = new List<T>();

            _innerList = inner;
            _innerSet = new HashSet<T>(inner);
            if (_innerSet.Count != _innerList.Count)
                throw new InvalidOperationException("Присутсвуют повторяющиеся элементы!");
        }

        #region IList

        public int IndexOf(T item)
        {
            return _innerList.IndexOf(item);
        }

        // Добавляет элемент в множество, при этом возвращает
        // false если такой элемент уже был и true, если всё хорошо   
        public bool Insert(int index, T item)
        {
            if (index < 0 || index > _innerList.Count)
                throw new IndexOutOfRangeException();

            // The duplicate check comes after the range check, so a bad index throws even when the
            // item already exists.
            if (_innerSet.Contains(item))
                return false;

            _innerList.Insert(index, item);
            _innerSet.Add(item);
            return true;
        }

        void IList<T>.Insert(int index, T item)
        {
            Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= _innerList.Count)
                throw new IndexOutOfRangeException();

            // The item is read before the list removal so the same value can then be taken out of
            // the HashSet.
            var item = _innerList[index];
            _innerList.RemoveAt(index);
            _innerSet.Remove(item);
        }

        public T this[int index]
        {
            get { return _innerList[index]; }
            set
            {
                if (index < 0 || index >= _innerList.Count)
                    throw new IndexOutOfRangeException();

                // Any existing copy, even the one already at index, makes the assignment do
                // nothing: with [a, b], setting this[0] = b leaves the set unchanged.
                if (_innerSet.Contains(value))
                    return;

                RemoveAt(index);
                Insert(index, value);
            }
        }

        #endregion

        #region ICollection

        public bool Add(T item)
        {
            return Insert(_innerList.Count, item);
        }

        void ICollection<T>.Add(T item)
        {
            Insert(_innerList.Count, item);
        }

        public void Clear()
        {
            _innerList.Clear();
            _innerSet.Clear();
        }

        public bool Contains(T item)
        {
            return _innerSet.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _innerList.Count; }
        }

        public bool IsReadOnly
        {
            get { return _innerList.IsReadOnly; }
        }

        public bool Remove(T item)
        {
            // The HashSet lookup rejects an absent item in constant time, before the list's linear
            // search runs.
            if (!_innerSet.Contains(item))
                return false;

            if (_innerList.Remove(item))
            {
                _innerSet.Remove(item);
                return true;
            }

            return false;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        #endregion

        #region object

        public override string ToString()
        {
            return _innerList.ToString();
        }

        #endregion
    }
}

/*
 * Holds an immutable tuple of four values with value equality, and a lazily computed property
 * holder. Quad compares items with object.Equals and hashes them with XOR, where a null item
 * counts as 0. LazyProperty runs its loader on the first successful read and returns the stored
 * value afterwards.
 */
using System;
using System.Diagnostics;

namespace SolmeTix.Utils
{
    [Serializable]
    [DebuggerDisplay("({Item1},{Item2},{Item3},{Item4})")]
    public class Quad<T1, T2, T3, T4> : IEquatable<Quad<T1, T2, T3, T4>>, ITuple
    {
        public readonly T1 Item1;
        public readonly T2 Item2;
        public readonly T3 Item3;
        public readonly T4 Item4;

        public Quad(T1 item1, T2 item2, T3 item3, T4 item4)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
            Item4 = item4;
        }

        object[] ITuple.Items
        {
            get { return new object[] { Item1, Item2, Item3, Item4 }; }
        }

        #region Equarable

        public bool Equals(Quad<T1, T2, T3, T4> obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            return ReferenceEquals(this, obj) ||
                   (Equals(obj.Item1, Item1) && Equals(obj.Item2, Item2) && Equals(obj.Item3, Item3) && Equals(obj.Item4, Item4));
        }

        /// <summary>
        /// Any object that is not a Quad with exactly the same type arguments becomes null after
        /// the as-cast, so the comparison returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            return ReferenceEquals(this, obj) ||
                   Equals(obj as Quad<T1, T2, T3, T4>);
        }

        /// <summary>
        /// Equal quads always give equal hashes, because items that are equal under object.Equals
        /// are hashed the same way. Null items add nothing: (null, x, null, null) hashes the same
        /// as x alone.
        /// </summary>
        public override int GetHashCode()
        {
            int result = Item1 == null ? 0 : Item1.GetHashCode();
            result ^= Item2 == null ? 0 : Item2.GetHashCode();
            result ^= Item3 == null ? 0 : Item3.GetHashCode();
            result ^= Item4 == null ? 0 : Item4.GetHashCode();

            return result;
        }

        /// <summary>
        /// The static object.Equals handles null on either side, so two null quads are equal and a
        /// null and a non-null quad are not, before the overridden Equals runs.
        /// </summary>
        public static bool operator ==(Quad<T1, T2, T3, T4> left, Quad<T1, T2, T3, T4> right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Quad<T1, T2, T3, T4> left, Quad<T1, T2, T3, T4> right)
        {
            return !Equals(left, right);
        }

        #endregion

        public override string ToString()
        {
            return string.Format("({0},{1},{2},{3})", Item1, Item2, Item3, Item4);
        }
    }

    /// <summary>
    /// Ленивое свойство. Полезно применять, когда обращение к свойству потребляет много ресурсов, а значение свойства нужно далеко не всегда,
    /// но нужно гарантировать его однократное вычисление.
    /// </summary>
    public class LazyProperty<TYPE>
    {
        private Func<TYPE> _load;
        private TYPE _value;

        public LazyProperty(Func<TYPE> load)
        {
            _load = load;
        }

        /// <summary>
        /// The loader is cleared only after it returns, so a loader that throws keeps _load set and
        /// runs again on the next read. A loaded default value still counts as loaded.
        /// </summary>
        public TYPE Value
        {
            get
            {
                if (_load == null)
                {
                    return _value;
                }
                _value = _load();
                _load = null;
                return _value;
            }
        }
    }
}

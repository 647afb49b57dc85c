/*
 * Immutable three-item tuple with value equality. Items are compared with object.Equals, so a null
 * matches a null, and the hash XORs the item hashes, using 0 for null.
 */
using System;
using System.Diagnostics;

namespace SolmeTix.Utils
{
    [Serializable]
    [DebuggerDisplay("({Item1},{Item2},{Item3})")]
    public class Triple<T1, T2, T3> : IEquatable<Triple<T1, T2, T3>>, ITuple
    {
        #region Properties

        public readonly T1 Item1;
        public readonly T2 Item2;
        public readonly T3 Item3;

        #endregion

        #region .ctor

        public Triple(T1 item1, T2 item2, T3 item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }

        #endregion

        #region IEquatable

        public bool Equals(Triple<T1, T2, T3> obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj.Item1, Item1) && Equals(obj.Item2, Item2) && Equals(obj.Item3, Item3);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // as yields null for any other type, including Triple with different type arguments,
            // and the typed Equals then returns false.
            return Equals(obj as Triple<T1, T2, T3>);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = (Item1 == null ? 0 : Item1.GetHashCode());
                // XOR ignores order, so (a, b, c) and (b, a, c) get the same hash; Equals still
                // tells them apart.
                result = result ^ (Item2 == null ? 0 : Item2.GetHashCode());
                result = result ^ (Item3 == null ? 0 : Item3.GetHashCode());
                return result;
            }
        }

        public static bool operator ==(Triple<T1, T2, T3> left, Triple<T1, T2, T3> right)
        {
            // Static object.Equals handles null on either side before calling the override, so
            // comparing with null does not throw.
            return Equals(left, right);
        }

        public static bool operator !=(Triple<T1, T2, T3> left, Triple<T1, T2, T3> right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            return string.Format("({0},{1},{2})", Item1, Item2, Item3);
        }

        #endregion

        object[] ITuple.Items
        {
            // A new array is built on every access, so changes made to it do not reach the tuple.
            get { return new object[] {Item1, Item2, Item3}; }
        }
    }
}

/*
 * Pair of readonly fields with value equality. Equals compares both items with object.Equals, and
 * == and != do the same while also accepting nulls. ITuple.Items exposes both items as an object
 * array.
 */
using System;

namespace SolmeTix.Utils
{
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("({Item1},{Item2})")]
	public class Pair<T1, T2> : IEquatable<Pair<T1, T2>>, ITuple
	{
		public readonly T1 Item1;
		public readonly T2 Item2;
		
		public Pair(T1 item1, T2 item2)
		{
			Item1 = item1;
			Item2 = item2;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// An argument that is not a Pair becomes null through as, so it compares unequal.
			return Equals(obj as Pair<T1, T2>);
		}

		public bool Equals(Pair<T1, T2> obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			return Equals(obj.Item1, Item1) && Equals(obj.Item2, Item2);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int result = (Item1 == null ? 0 : Item1.GetHashCode());
				// XOR makes (a,b) and (b,a) hash alike, and equal items cancel out: (3,3) gives 3
				// ^ 3 = 0.
				result = result ^ (Item2 == null ? 0 : Item2.GetHashCode());
				return result;
			}
		}

		public static bool operator==(Pair<T1, T2> left, Pair<T1, T2> right)
		{
			return Equals(left, right);
		}

		public static bool operator!=(Pair<T1, T2> left, Pair<T1, T2> right)
		{
			return !Equals(left, right);
		}

		public override string ToString()
		{
			return string.Format("({0},{1})", Item1, Item2);
		}

		object[] ITuple.Items
		{
			get
			{
				return new object[] {Item1, Item2};
			}
		}
	}
}

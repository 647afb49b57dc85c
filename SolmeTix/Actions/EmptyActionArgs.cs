/*
 * Supplies one shared tuple with no arguments: the single Instance reports an empty Items array,
 * reused for every read.
 */
#region Using Directives

using SolmeTix.Utils;

#endregion

namespace SolmeTix.Actions {
	public class EmptyActionArgs : ITuple {
		public static readonly EmptyActionArgs Instance = new EmptyActionArgs();

		private static object[] _emptyArray = new object[0];

		#region ITuple Members

		object[] ITuple.Items {
			get { return _emptyArray; }
		}

		#endregion
	}
}

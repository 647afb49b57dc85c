using System;

namespace SolmeTix.Entities.InMemory
{
	/// <summary>
	/// Type identity key generator
	/// </summary>
	internal class IdentityKeyGenerator: IKeyGenerator
	{
		/// <summary>
		/// Keys start at 1. Zero counts as the default key, so a generated key is never taken for
		/// an unset one.
		/// </summary>
		private int counter;

		#region IKeyGenerator implementation

		/// <summary>
		/// Returns true if specified key considered default
		/// (e.g. zero for int, 0.0 for double, null for strings and other classes etc.).
		/// </summary>
		public bool IsDefaultKey(int? key)
		{
			if (key > counter)
				counter = key.Value;
			return key == null || key == 0;
		}
		bool IKeyGenerator.IsDefaultKey(object key)
		{
			return IsDefaultKey((int?)key);
		}
		/// <summary>
		/// Generate new key of target type
		/// </summary>
		object IKeyGenerator.GenerateNewKey()
		{
			// Not synchronized, so concurrent calls can return the same key.
			counter++;
			return counter;
		}
		#endregion
	}
}

/*
 * Generates Guid keys, where null and Guid.Empty count as unassigned and new keys come from
 * Guid.NewGuid.
 */
using System;

namespace SolmeTix.Entities.InMemory
{
	internal class GuidKeyGenerator : IKeyGenerator
	{
		public bool IsDefaultKey(Guid? key)
		{
			return key == null || key == Guid.Empty;
		}

		bool IKeyGenerator.IsDefaultKey(object key)
		{
			return IsDefaultKey((Guid?)key);
		}

		object IKeyGenerator.GenerateNewKey()
		{
			return Guid.NewGuid();
		}
	}
}

/*
 * An entity parameter that holds the key member, its key generation mode, and an optional custom
 * key generator.
 */
using System;

namespace SolmeTix.Entities.Mappings
{
	public sealed class KeyMemberEntityParam : EntityParameter
	{
		public MemberMapping KeyMember { get; set; }

		public KeyGenerationMode KeyGenerationMode { get; set; }

		public Func<object, object> CustomKeyGenerator { get; set; }
	}
}

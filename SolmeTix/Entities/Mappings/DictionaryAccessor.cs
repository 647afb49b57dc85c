/*
 * Accessor that only forwards entity type and property name to `MemberAccessor`.
 */
using System;

namespace SolmeTix.Entities.Mappings {
	internal class DictionaryAccessor : MemberAccessor {

		#region .ctor
		public DictionaryAccessor (Type entityType, string propertyName) : base (entityType, propertyName) {}
		#endregion
	}
}

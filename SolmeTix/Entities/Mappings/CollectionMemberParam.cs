using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings {
	/// <summary>
	/// Описывает, как свойство отображается в коллекцию.
	/// </summary>
	public sealed class CollectionMemberParam : MemberParameter {
		/// <summary>
		/// <c>true</c>, если свойство является коллекцией.
		/// </summary>
		public Boolean IsCollection { get; set; }

		/// <summary>
		/// Тип элемента коллекции.
		/// </summary>
		public Type ItemType {
			get {
				if(Owner == null)
					return null;
				// For a List<int> storage type this gives int. Non-generic enumerables fall back
				// to object.
				var itemType = Owner.StorageType.GetGenericArgument(typeof (IEnumerable<>));
				return itemType != null ? itemType : typeof(Object);
			}
		}

		/// <summary>
		/// <c>true</c>, если тип свойства является массивом.
		/// </summary>
		public Boolean IsArray { get { return Owner.StorageType.IsArray; } }
	}
}

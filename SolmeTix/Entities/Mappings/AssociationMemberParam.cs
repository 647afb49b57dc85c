using System;

namespace SolmeTix.Entities.Mappings {
	/// <summary>
	/// Описывает, как свойство отображается в ассоциацию.
	/// </summary>
	public sealed class AssociationMemberParam : MemberParameter {
		/// <summary>
		/// Derived from AssociatedMember, so this can only be changed by setting AssociatedMember.
		/// </summary>
		public Boolean IsAssociation { get { return AssociatedMember != null; } }

		public MemberMapping AssociatedMember { get; set; }

		public String AssociationName { get; set; }

		public Boolean IsSecondEnd { get; set; }
	}
}

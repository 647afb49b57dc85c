using System.Linq.Expressions;

namespace SolmeTix.Entities.Mappings
{
	/// <summary>
	/// Represents a dictionary.
	/// </summary>
	/// <remarks>
	/// Enables to map dictionaries in both 1:N and M:N mapping way.
	/// </remarks>
	public sealed class DictionaryMemberParam : MemberParameter
	{
		/// <summary>
		/// Gets and sets whether a member is a dictionary.
		/// </summary>
		public bool IsDictionary { get; set; }

		/// <summary>
		/// Gets or sets referenced entity name used for keys of dictionary items.
		/// </summary>
		public string KeyReferencedEntityName { get; set; }

		/// <summary>
		/// Gets or sets referenced entity name used for values of dictionary items.
		/// </summary>
		public string ValueReferencedEntityName { get; set; }
	}
}

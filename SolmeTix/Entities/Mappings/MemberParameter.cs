/*
 * InheritedExport makes each member mapping parameter subclass, such as the accessor parameter
 * with its read-only and generated flags, an export under MetadataParameter<MemberMapping>.
 */
using System.ComponentModel.Composition;
using SolmeTix.Metadata;

namespace SolmeTix.Entities.Mappings
{
	[InheritedExport(typeof(MetadataParameter<MemberMapping>))]
	public abstract class MemberParameter : MetadataParameter<MemberMapping>
	{}

	public sealed class MemberAccessorMemberParam : MemberParameter
	{
		public IMemberAccessor Accessor { get; set; }

		public bool IsReadonly { get; set; }

		public bool IsGenerated { get; set; }
	}
}

/*
 * Extends MemberParameter with one settable boolean, IsAggregated, which defaults to false.
 */
namespace SolmeTix.Entities.Mappings
{
	public sealed class AggregationMemberParam : MemberParameter
	{
		public bool IsAggregated { get; set; }
	}
}

using System.Linq;
using System.Reflection;
using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;
namespace SolmeTix.Entities.Conventions
{
	/// <summary>
	/// AggregationMemberExt member convention.
	/// </summary>
	internal class AggregationMemberExtConvention : MappingConvention<AggregationMemberParam>
	{
		/// <summary>
		/// Applyes convention current extention.
		/// </summary>
		/// <param name="ext">The aggregation parameter of the member to configure.</param>
		public override void Apply(AggregationMemberParam ext)
		{
			var member = ext.Owner;
			var prop = member.Member as PropertyInfo;

			// Only property members can be aggregated; fields and other members are left as they
			// are.
			if (prop == null)
				return;

			// Only reference members qualify; this check runs before the attribute lookup.
			if (!member.GetParameter<ReferenceMemberParam>().IsReference)
				return;

			// The flag is only ever set to true here, never cleared.
			if (ReflectionHelper.ExtractAttributes<AggregatedAttribute>(prop, AttributeImplementation.All).Any())
				ext.IsAggregated = true;
		}
	}
}

/*
 * Common base of the item property generators: it fixes their Context to "ItemPropertyGenerator"
 * and inherits the rest from BaseMemberGenerator.
 */
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators.ItemPropertyGenerators
{
	public abstract class BaseItemPropertyGenerator : BaseMemberGenerator<PropertyInfo, IPropertyGenerationInfo>
	{
		public override string Context
		{
			get { return "ItemPropertyGenerator"; }
		}
	}
}

using System.Linq;
using SolmeTix.Aspects;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Utils;
using System.Reflection;
using SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators;
using SolmeTix.Proxy.Helpers;
using System.Reflection.Emit;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators.ItemPropertyGenerators
{
	/// <summary>
	/// SolmeTix.Proxy generator, that generates abstract member for the actions invocation.
	/// </summary>
	public class AbstractPropertyGenerator : BaseItemPropertyGenerator
	{
		/// <summary>
		/// Runs AbstractProxy generation stage
		/// </summary>
		protected override GenerationStage GenerationStage
		{
			get { return GenerationStage.AbstractProxy; }
		}

		/// <summary>
		/// Creates abstract property with same index parametrs as in the target property and
		/// defines it in info.ProxyGenerationInfo.ProxyTypeBuilder.
		/// </summary>
		/// <param name="property">The information about the property to generate.</param>
		/// <param name="info">The information for the generation.</param>
		public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
		{
			// Copies the index parameters so indexers get an abstract member with the same
			// signature.
			var indexParams = property
				.GetIndexParameters()
				.Select(p => new Parameter(p.Name).OfType(p.ParameterType))
				.ToArray();

			info.ProxyGenerationInfo.ProxyTypeBuilder
				.Define(
					new Property(property.Name)
						.Public()
						.Abstract()
						.CanReadIf(property.CanRead)
						.CanWriteIf(property.CanWrite)
						.OfType(property.PropertyType)
						.WithParams(indexParams)
				);
		}
	}
}

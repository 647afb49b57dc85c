using System.ComponentModel.Composition;

using SolmeTix.Metadata;

namespace SolmeTix.Entities.Mappings
{
	/// <summary>
	/// Represents common parameter to configure <see cref="PersistentModelConfig"/>.
	/// </summary>
	/// <remarks>
	/// You should derive from this class to provide a common parameter for <see cref="PersistentModelConfig"/> to be used in <see cref="FluentPersistentModel"/>.
	/// Use MEF composition to provide registration for your parameter.
	/// <para>
	/// It is recommended that GetHashCode/Equals methods are properly implemented if possible for your parameters.
	/// It improves performance of configuration of <see cref="PersistentModelConfig"/> and in some caseses of actual search
	/// </para>
	/// </remarks>
	[InheritedExport(typeof(MetadataParameter<PersistentModelConfig>))]
	public abstract class PersistentModelParameter : MetadataParameter<PersistentModelConfig>
	{
		
	}
}

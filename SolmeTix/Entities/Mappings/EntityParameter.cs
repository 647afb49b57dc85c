/*
 * Base for parameters attached to entity mappings. InheritedExport makes each subclass a MEF
 * export of MetadataParameter<EntityMapping>.
 */
using System.ComponentModel.Composition;
using SolmeTix.Metadata;

namespace SolmeTix.Entities.Mappings
{
	[InheritedExport(typeof(MetadataParameter<EntityMapping>))]
	public abstract class EntityParameter : MetadataParameter<EntityMapping>
	{
		#region Constructors

		protected EntityParameter()
		{
		}

		#endregion Constructors
	}
}

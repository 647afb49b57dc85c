/*
 * Parameter type for DataStoreMapping; InheritedExport exports every subclass to MEF under
 * MetadataParameter<DataStoreMapping>.
 */
using System.ComponentModel.Composition;

using SolmeTix.Metadata;

namespace SolmeTix.Entities.Mappings
{
	[InheritedExport(typeof(MetadataParameter<DataStoreMapping>))]
	public class DataStoreParameter : MetadataParameter<DataStoreMapping>
	{
		
	}
}

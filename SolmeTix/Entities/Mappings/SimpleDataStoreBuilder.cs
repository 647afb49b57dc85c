/*
 * Builds a new SimpleDataStoreNew over the given mapping on each call.
 */
namespace SolmeTix.Entities.Mappings
{
	public class SimpleDataStoreBuilder : IDataStoreBuilder
	{
		public IDataStore BuildDataStore(DataStoreMapping mapping)
		{
			return new SimpleDataStoreNew(mapping);
		}
	}
}

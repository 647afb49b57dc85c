/*
 * Builds an IDataStore from a DataStoreMapping.
 */
namespace SolmeTix.Entities.Mappings
{
    public interface IDataStoreBuilder
    {
        IDataStore BuildDataStore(DataStoreMapping mapping);
    }
}

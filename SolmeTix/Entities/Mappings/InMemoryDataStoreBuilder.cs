/*
 * Builds an InMemoryDataStore from the given mapping, for configurations that keep entities in
 * memory.
 */
using SolmeTix.Entities;
using SolmeTix.Utils;
using SolmeTix.Entities.InMemory;

namespace SolmeTix.Entities.Mappings
{
    public class InMemoryDataStoreBuilder : IDataStoreBuilder
    {
        public IDataStore BuildDataStore(DataStoreMapping mapping)
        {
            return new InMemoryDataStore(mapping);
        }
    }
}

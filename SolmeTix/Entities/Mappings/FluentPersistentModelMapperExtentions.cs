/*
 * Extension methods that declare data stores on a persistent model mapper. AddDataStore records
 * the name through a convention on the model's data store parameter and returns a store-scoped
 * mapper sharing the model mapper's priority and service. AddDataStores repeats this for each
 * name.
 */
using System.ComponentModel;
using SolmeTix.Conventions;
using SolmeTix.Utils;


namespace SolmeTix.Entities.Mappings
{
    [EditorBrowsable(EditorBrowsableState.Never)]  
    public static class FluentPersistentModelMapperExtentions
    {
        public static FluentDataStoreMapper AddDataStore(this FluentPersistentModelMapper mapper, string dataStoreName)
        {
            Guard.Null(() => mapper);
            Guard.Null(() => dataStoreName);

            mapper.AddConvention<DataStoresPersistentModelParam>(x => x.AddDataStore(dataStoreName));

            return new FluentDataStoreMapper(dataStoreName, mapper.Priority, mapper.Service);
        }

        public static FluentPersistentModelMapper AddDataStores(this FluentPersistentModelMapper mapper, params string[] dataStoresNames)
        {
            Guard.Null(() => mapper);

            // A null array is a no-op; each name still passes AddDataStore's null check, and the
            // store-scoped mappers it returns are discarded.
            if (dataStoresNames == null)
                return mapper;

            foreach (var dataStoreName in dataStoresNames)
                mapper.AddDataStore(dataStoreName);

            return mapper;
        }
    }
}

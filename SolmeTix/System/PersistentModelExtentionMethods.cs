/*
 * Extension lookups on a persistent model. One finds a data store by its mapping name, and the
 * other lazily lists the data stores whose entity mappings include a given type.
 */
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using SolmeTix.Entities;
using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class PersistentModelExtentionMethods
    {
        public static IDataStore GetDataStore(this IPersistentModel pm, string dataStoreName)
        {
            foreach (var dataStore in pm.DataStores)
            {
                // The first store whose mapping name matches exactly is returned; null if none
                // does.
                if (dataStore.Mapping.DataStoreName == dataStoreName)
                    return dataStore;
            }

            return null;
        }

        internal static IEnumerable<IDataStore> GetDataStores(this IPersistentModel pm, Type entityType)
        {
            foreach (var dataStore in pm.DataStores)
            {
                var entities = dataStore.Mapping.GetParameter<EntitiesDataStoreParam>().Entities;

                // Only exact type equality matches, so a derived type or an implemented interface
                // is not found.
                if (entities.Any(x => x.EntityType == entityType))
                    yield return dataStore;
            }
        }
    }
}

/*
 * Holds a persistent model's data store mappings keyed by data store name, each created with this
 * parameter's owner.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
    public sealed class DataStoresPersistentModelParam : PersistentModelParameter
    {
        readonly IDictionary<string, DataStoreMapping> _dataStores = new Dictionary<string, DataStoreMapping>();
        public IEnumerable<DataStoreMapping> DataStores
        {
            get { return _dataStores.Values; }
        }

        public void AddDataStore(string dataStoreName)
        {
            Guard.Null(() => dataStoreName);

            // A duplicate name throws instead of replacing the existing mapping.
            if (_dataStores.ContainsKey(dataStoreName))
                throw new Exception("Datastore already exists. Datastore name is '{0}'".FormatWith(dataStoreName));

            _dataStores.Add(dataStoreName, new DataStoreMapping(dataStoreName, Owner));
        }

        public bool RemoveDataStore(string dataStoreName)
        {
            // Returns false when no store with that name exists.
            return _dataStores.Remove(dataStoreName);
        }

        public DataStoreMapping GetDataStore(string dataStoreName)
        {
            // A null name returns null here and never reaches the dictionary, which would throw on
            // a null key.
            if (dataStoreName == null)
                return null;
            return _dataStores.FindOrDefault(dataStoreName);
        }
    }
}

/*
 * Fluent mapper scoped to a single data store. It applies only to mappings whose DataStoreName
 * equals its own name by case-sensitive string comparison, and AddConvention registers a parameter
 * convention and returns the same mapper so calls chain.
 */
using System;
using SolmeTix.Conventions;
using SolmeTix.Metadata;


namespace SolmeTix.Entities.Mappings
{
    public sealed class FluentDataStoreMapper : FluentMapper<DataStoreMapping>
    {
        private readonly string _dataStoreName;
        public string DataStoreName
        {
            get { return _dataStoreName; }
        }

        /// <summary>
        /// Internal; AddDataStore creates it with the model mapper's priority and convention
        /// service.
        /// </summary>
        internal FluentDataStoreMapper(string dataStoreName, int priority, IConventionService service)
            : base(priority, service)
        {
            _dataStoreName = dataStoreName;
        }


        protected override bool IsValidFor(DataStoreMapping dataStore)
        {
            return _dataStoreName == dataStore.DataStoreName;
        }

        public FluentDataStoreMapper AddConvention<PARAM>(Action<PARAM> convention)
            where PARAM : MetadataParameter<DataStoreMapping>
        {
            AddConventionCore(convention);
            return this;
        }
    }
}

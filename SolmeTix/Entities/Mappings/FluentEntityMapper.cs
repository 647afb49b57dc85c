/*
 * Fluent configuration scoped to one entity type in one named data store. IsValidFor accepts a
 * mapping only when both the store name and ENTITY match. AddConvention registers a parameter
 * callback and returns the mapper so calls can be chained.
 */
using SolmeTix.Conventions;
using SolmeTix.Metadata;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
    public sealed class FluentEntityMapper<ENTITY> : FluentMapper<EntityMapping>
    {
        private readonly string _dataStoreName;
        private readonly string _entityName;

        public string DataStoreName
        {
            get { return _dataStoreName; }
        }

        public string EntityName
        {
            get { return _entityName; }
        }

        internal FluentEntityMapper(string entityName, string dataStoreName, int priority, IConventionService service)
            : base(priority, service)
        {
            // Only the store name is checked for null. The entity name is stored and exposed but
            // takes no part in matching.
            Guard.Null(() => dataStoreName);
            _dataStoreName = dataStoreName;
            _entityName = entityName;
        }

        protected override bool IsValidFor(EntityMapping entity)
        {
            return _dataStoreName == entity.DataStore.DataStoreName && typeof(ENTITY) == entity.EntityType;
        }

        public FluentEntityMapper<ENTITY> AddConvention<PARAM>(System.Action<PARAM> convention)
            where PARAM : MetadataParameter<EntityMapping>
        {
            base.AddConventionCore(convention);
            return this;
        }
    }
}

/*
 * Fluent key configuration, scoped like the entity mapper to ENTITY in one named data store. It
 * accepts only KeyMemberEntityParam conventions and returns itself so calls can be chained.
 */
using SolmeTix.Conventions;
using SolmeTix.Metadata;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
    public sealed class FluentKeyMapper<ENTITY> : FluentMapper<EntityMapping>
    {
        private readonly string _dataStoreName;

        internal FluentKeyMapper(string dataStoreName, int priority, IConventionService service)
            : base(priority, service)
        {
            Guard.Null(() => dataStoreName);
            _dataStoreName = dataStoreName;
        }

        protected override bool IsValidFor(EntityMapping entity)
        {
            return typeof(ENTITY) == entity.EntityType && _dataStoreName == entity.DataStore.DataStoreName;
        }

        /// <summary>
        /// Internal, so key conventions can only be added from inside this assembly.
        /// </summary>
        internal FluentKeyMapper<ENTITY> AddConvention(System.Action<KeyMemberEntityParam> convention)
        {
            base.AddConventionCore(convention);
            return this;
        }
    }
}

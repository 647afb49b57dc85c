/*
 * Collects conventions for one member of entity type ENTITY in one named data store, and applies
 * them only to member mappings that match all three. Each fluent call registers an action on a
 * metadata parameter through the base FluentMapper and returns the same mapper, so calls can be
 * chained.
 */
using System;
using SolmeTix.Conventions;
using SolmeTix.Metadata;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
    public class FluentMemberMapper<ENTITY, MEMBER> : FluentMapper<MemberMapping>
    {
        readonly string _memberName;
        readonly string _dataStoreName;

        internal FluentMemberMapper(string memberName, string dataStoreName, int priority, IConventionService service)
            : base(priority, service)
        {
            Guard.Null(() => memberName);
            Guard.Null(() => dataStoreName);

            _memberName = memberName;
            _dataStoreName = dataStoreName;
        }

        protected override bool IsValidFor(MemberMapping member)
        {
            // All three must match, so the same member name on another entity or in another data
            // store is left alone.
            return _memberName == member.MemberName && typeof(ENTITY) == member.Entity.EntityType
                && _dataStoreName == member.Entity.DataStore.DataStoreName;
        }

        public FluentMemberMapper<ENTITY, MEMBER> AddConvention<PARAM>(Action<PARAM> convention)
            where PARAM : MetadataParameter<MemberMapping>
        {
            AddConventionCore(convention);

            return this;
        }

        public FluentMemberMapper<ENTITY, MEMBER> SetTypeConverter<DATA>(Func<ENTITY, MEMBER, DATA> convertWhenSave, Func<ENTITY, DATA, MEMBER> convertWhenLoad)
        {
            return AddConvention<TypeConverterMemberParam>(param => param.Converter = new MemberTypeConverter<ENTITY, MEMBER, DATA>(convertWhenSave, convertWhenLoad));
        }

        public FluentMemberMapper<ENTITY, MEMBER> Generated()
        {
            // Sets the IsGenerated flag on the accessor parameter of the matched member.
            return AddConvention<MemberAccessorMemberParam>(param => param.IsGenerated = true);
        }
    }
}

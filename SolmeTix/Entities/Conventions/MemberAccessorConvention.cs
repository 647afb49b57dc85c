/*
 * Gives a mapped property member a default accessor when it has none, built from the entity type
 * and property name. Collections get a collection accessor, dictionaries a dictionary accessor,
 * and all others a plain member accessor.
 */
using System.Reflection;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities.Conventions
{
    internal class MemberAccessorConvention : MappingConvention<MemberAccessorMemberParam>
    {
        public override void Apply(MemberAccessorMemberParam param)
        {
            MemberMapping owner = param.Owner;
            var prop = owner.Member as PropertyInfo;

            // Members that are not properties are left without an accessor.
            if (prop == null)
				return;

            // An accessor set earlier is kept, so it is never overwritten here.
            if (param.Accessor != null)
				return;

            // Collection is tested first, so a member flagged as both collection and dictionary
            // gets the collection accessor.
            if (owner.GetParameter<CollectionMemberParam>().IsCollection)
            {
                param.Accessor = new CollectionAccessor(owner.Entity.EntityType, prop.Name);
            }
            else if (owner.GetParameter<DictionaryMemberParam>().IsDictionary)
            {
                param.Accessor = new DictionaryAccessor(owner.Entity.EntityType, prop.Name);
            }
            else
            {
                param.Accessor = new MemberAccessor(owner.Entity.EntityType, prop.Name);
            }
        }
    }
}

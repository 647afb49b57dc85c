/*
 * Finds the entity a reference member points to. The member's storage type, or its element type
 * for collection members, is looked up in the owning entity's data store, and the first match
 * becomes ReferencedEntity. With no match, ReferencedEntity is left as it was.
 */
namespace SolmeTix.Entities.Conventions {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SolmeTix.Entities;
using SolmeTix.Entities.Mappings;


    internal class ReferenceMemberConvention :
        MappingConvention<ReferenceMemberParam> {

        public override void Apply(ReferenceMemberParam ext) {
            var owner = ext.Owner;
            var referencedType = owner.StorageType;
            var collectionParam = owner.GetParameter<CollectionMemberParam>();
            if (collectionParam.IsCollection) {
                referencedType = owner.StorageType.GetGenericArgument(typeof(IEnumerable<>));
            }
            var dataStore = owner.Entity.DataStore;
            var referenceEntities = dataStore.GetEntities(referencedType);
            if (referenceEntities.Count() > 0) {
                ext.ReferencedEntity = referenceEntities.ElementAt(0);
            }
        }
    }
}

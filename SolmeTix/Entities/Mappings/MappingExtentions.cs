/*
 * Extension helpers over entity, member and data-store mappings. Most of them read typed parameter
 * objects through GetParameter. Base entities are resolved by name through InheritanceEntityParam,
 * which lets the helpers climb to the root entity. The key member is always taken from that root,
 * so derived entities share it. Type checks decide whether a member type is primitive, mapped in
 * its own data store, or mapped only in another store of the same persistent model.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Runtime.CompilerServices;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
    public static class MappingExtentions
    {
        /// <summary>
        /// EntityName is split on this character and UnqualifiedName keeps the last segment.
        /// </summary>
        private const char EntityNameQualifier = '.';
        
        /// <summary>
        /// Guard rejects a null mapping and a mapping whose MemberType is null.
        /// </summary>
        private static void GuardMapping(MemberMapping mapping)
        {
            Guard.Null(() => mapping);
            Guard.If(mapping.MemberType == null, () => mapping, "Mapping member type is unassigned");
        }

        /// <summary>
        /// Nullable&lt;T&gt; is unwrapped to T first, then an array is replaced by its
        /// IEnumerable&lt;&gt; element type. For example, int[] becomes int and is primitive, while
        /// int?[] becomes int?, which none of the checks accept.
        /// </summary>
        private static bool IsPrimitive(Type type)
        {
            Type underlyingType = type.GetGenericArgument(typeof (Nullable<>));
            if (underlyingType != null)
                type = underlyingType;

            if (type.IsArray && type != typeof (string))
                type = type.GetGenericArgument(typeof (IEnumerable<>));
            
            return 
                type.IsPrimitive ||
                type == typeof(string) ||
                type == typeof(Guid) ||
                type == typeof(Type) ||
                type == typeof(DateTime) ||
                type == typeof(byte[]) ||
                type.IsEnum;
        }

        public static bool IsKeyMember(this MemberMapping member)
        {
            Guard.Null(() => member);

            EntityMapping entity = member.Entity;
            // The member counts as the key only if it equals the key member of the entity's root,
            // not one declared on an intermediate entity.
            return entity.KeyMember() == member;
        }

        public static IMemberAccessor Accessor(this MemberMapping member)
        {
            Guard.Null(() => member);

            // The accessor comes from the member's MemberAccessorMemberParam.
            MemberAccessorMemberParam param = member.GetParameter<MemberAccessorMemberParam>();
            return param.Accessor;
        }

        public static bool IsExternalReference(this MemberMapping member)
        {
            Guard.Null(() => member);

            // This returns true only for a non-primitive storage type that the member's own data
            // store does not map and some other store does.
            return member.Entity.DataStore.IsExternalEntityType(member.StorageType);
        }

        public static string UnqualifiedName(this EntityMapping entity)
        {
            Guard.Null(() => entity);

            var segments = entity.EntityName.Split(EntityNameQualifier);
            // For example, an entity name of "Shop.Orders.IOrder" gives the last segment "IOrder".
            string result = segments[segments.Length - 1];

            if (entity.EntityType.IsInterface)
                result = result.Substring(1);

            return result;
        }

        public static MemberMapping GetMember(this EntityMapping entity, string memberName)
        {
            Guard.Null(() => entity);
            
            var ext = entity.GetParameter<MembersEntityParam>();

            // This returns null when the entity has no members parameter or the name is not found
            // there.
            return ext == null ? null : ext.GetMember(memberName);
        }

        /// <summary>
        /// Searches the entity's own members and then each base entity in turn, so the nearest
        /// declaration along the inheritance chain wins; null if none has it.
        /// </summary>
        public static MemberMapping GetMemberEx(this EntityMapping entity, string memberName)
        {
            var result = entity.GetMember(memberName);
            if (result != null)
                return result;

            var baseEntity = entity.BaseEntity();
            
            return baseEntity == null ? null : baseEntity.GetMemberEx(memberName);
        }

        /// <summary>
        /// As an iterator, this defers the null check and the lookup until enumeration starts; an
        /// entity without a members parameter yields nothing.
        /// </summary>
        public static IEnumerable<MemberMapping> GetMembers(this EntityMapping entity)
        {
            Guard.Null(() => entity);

            var membersParam = entity.GetParameter<MembersEntityParam>();
            if (membersParam == null)
                yield break;

            foreach (var member in membersParam.Members)
            {
                yield return member;
            }
        }

        /// <summary>
        /// Same as GetMembers but enumerates SortedMembers; the check and lookup are likewise
        /// deferred.
        /// </summary>
        public static IEnumerable<MemberMapping> GetSortedMembers(this EntityMapping entity)
        {
            Guard.Null(() => entity);

            MembersEntityParam membersParam = entity.GetParameter<MembersEntityParam>();
            if (membersParam == null)
                yield break;

            foreach (var member in membersParam.SortedMembers)
            {
                yield return member;
            }
        }

        /// <summary>
        /// Returns null when there is no inheritance parameter, no base entity name, or no data
        /// store to resolve it. Otherwise the base is looked up by name in the same data store.
        /// </summary>
        public static EntityMapping BaseEntity(this EntityMapping entity)
        {
            Guard.Null(() => entity);

            var inheritanceParam = entity.GetParameter<InheritanceEntityParam>();
            if (inheritanceParam == null)
                return null;
            
            if (inheritanceParam.BaseEntity == null)
                return null;
            
            if (entity.DataStore == null)
                return null;
            
            return entity.DataStore.GetEntity(inheritanceParam.BaseEntity);
        }

        public static EntityMapping RootEntity(this EntityMapping entity)
        {
            Guard.Null(() => entity);

            // Each pass climbs one level until BaseEntity returns null. For example, C with base B
            // with base A returns A, and an entity with no base returns itself.
            while (true)
            {
                EntityMapping baseEntity = entity.BaseEntity();

                if (baseEntity == null)
                    return entity;
                
                entity = baseEntity;
            }
        }

        public static bool HasChildern(this EntityMapping entity)
        {
            Guard.Null(() => entity);

            var ds = entity.DataStore;
            var ext = ds.GetParameter<EntitiesDataStoreParam>();
            
            // True if any entity in the same data store resolves this entity as its direct base.
            return ext.Entities.Any(en => en.BaseEntity() == entity);   
        }

        public static MemberMapping KeyMember(this EntityMapping entity)
        {
            Guard.Null(() => entity);
            
            // Because the key is read from the root, a derived entity reports its root's key
            // member; null if the root has no key parameter.
            EntityMapping rootEntity = entity.RootEntity();
            KeyMemberEntityParam ext = rootEntity.GetParameter<KeyMemberEntityParam>();

            return ext == null ? null : ext.KeyMember;
        }

        public static bool IsExternalEntityType(this DataStoreMapping dataStore, Type entityType)
        {
            Guard.Null(() => dataStore);
            
            // Primitive types are never external, and neither is a type this data store maps
            // itself.
            if (IsPrimitive(entityType))
                return false;

            if (dataStore.GetEntities(entityType).Any())
                return false;

            // Only the other data stores of the persistent model are checked; Any stops at the
            // first store that maps the type.
            var results = from dsm in dataStore.PersistentModel.DataStores()
                            where !ReferenceEquals(dsm, dataStore)
                            select dsm.GetEntities(entityType).Any();

            return results.Any(res => res);
        }
        
        public static IEnumerable<DataStoreMapping> DataStores(this PersistentModelConfig pm)
        {
            Guard.Null(() => pm);
            
            DataStoresPersistentModelParam ext = pm.GetParameter<DataStoresPersistentModelParam>();
            return ext.DataStores;
        }

        public static EntityMapping GetEntity(this DataStoreMapping config, string entityName)
        {
            Guard.Null(() => config);

            return config.GetParameter<EntitiesDataStoreParam>().GetEntity(entityName);
        }

        public static EntityMapping GetEntity(this DataStoreMapping config, Type entityType)
        {
            Guard.Null(() => config);
            
            // The first mapping for the type, or null when the store maps none.
            return config.GetParameter<EntitiesDataStoreParam>().GetEntities(entityType).FirstOrDefault();    
        }

        public static EntityMapping GetEntity(this PersistentModelConfig pm, Type entityType)
        {
            Guard.Null(() => pm);

            var dss = pm.GetParameter<DataStoresPersistentModelParam>().DataStores;

            // Stores are scanned in order and the first one with any mapping for the type supplies
            // the result.
            foreach (var dataStore in dss)
            {
                var entities = dataStore.GetEntities(entityType);
                if (entities.Any())
                    return entities.First();
            }

            return null;
        }

        public static IEnumerable<EntityMapping> GetEntities(this DataStoreMapping config, Type entityType)
        {
            Guard.Null(() => config);

            return config.GetParameter<EntitiesDataStoreParam>().GetEntities(entityType);
        }

        public static IEnumerable<EntityMapping> Entities(this DataStoreMapping config)
        {
            Guard.Null(() => config);

            return config.GetParameter<EntitiesDataStoreParam>().Entities;   
        }

        public static EntityMapping KeyEntity(this DictionaryMemberParam dictionaryExt)
        {
            Guard.Null(() => dictionaryExt);

            var member = dictionaryExt.Owner;
            // The key's entity is resolved by name in the data store of the entity owning the
            // dictionary member; ValueEntity does the same with the value name.
            return member.Entity.DataStore.GetEntity(dictionaryExt.KeyReferencedEntityName);
        }
        
        public static EntityMapping ValueEntity(this DictionaryMemberParam dictionaryExt)
        {
            Guard.Null(() => dictionaryExt);

            var member = dictionaryExt.Owner;
            return member.Entity.DataStore.GetEntity(dictionaryExt.ValueReferencedEntityName);
        }
        
        public static Type KeyType(this DictionaryMemberParam dictionaryExt)
        {
            Guard.Null(() => dictionaryExt);
            
            var member = dictionaryExt.Owner;
            
            // Non-dictionary storage gives null. For IDictionary<string, Order>, index 0 gives
            // string here and index 1 gives Order in ValueType.
            if (!member.StorageType.Is(typeof(IDictionary<,>)))
                return null;
            
            return member.StorageType.GetGenericArguments(typeof(IDictionary<,>))[0];
        }
        
        public static Type ValueType(this DictionaryMemberParam dictionaryExt)
        {
            Guard.Null(() => dictionaryExt);
            
            var member = dictionaryExt.Owner;
            
            if (!member.StorageType.Is(typeof(IDictionary<,>)))
                return null;

            return member.StorageType.GetGenericArguments(typeof(IDictionary<,>))[1];
        }
    }
}

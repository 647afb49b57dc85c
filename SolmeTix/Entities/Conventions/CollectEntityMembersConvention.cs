/*
 * Fills an entity mapping's member list from the entity type's public and non-public instance
 * properties. When the type is an interface, the properties of every interface it inherits are
 * added too. Properties with a non-public getter, a special name, a generic type or the
 * compiler-generated attribute are skipped. A property whose name is already mapped anywhere along
 * the base-entity chain is not added again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Conventions {
    internal class CollectEntityMembersConvention : MappingConvention<MembersEntityParam> {
        public override void Apply(MembersEntityParam ext) {
            CollectEntityMembers(ext);
        }

        private void CollectEntityMembers(MembersEntityParam ext) {
            EntityMapping entity = ext.Owner;
            Guard.Null(() => entity);
            Type type = entity.EntityType;
            // An entity without a CLR type has no properties to collect.
            if (type == null) {
                return;
            }

            // The set keeps each PropertyInfo once even when it is reached from more than one
            // source.
            HashSet<PropertyInfo> properties = new HashSet<PropertyInfo>(type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic));
            // On an interface, GetProperties does not return properties of inherited interfaces,
            // so each inherited interface is merged in explicitly.
            if (type.IsInterface) {
                var interfaces = type.GetInterfaces();
                foreach (Type i in interfaces) {
                    properties.UnionWith(i.GetProperties());
                }
            }

            foreach (PropertyInfo property in properties) {
                // A write-only property passes the first test, because only readable properties
                // have their getter checked.
                if ((property.CanRead && !property.GetGetMethod(true).IsPublic)
                    || property.IsSpecialName
                    || property.PropertyType.IsGenericParameter
                    || property.PropertyType.ContainsGenericParameters
                    || property.GetCustomAttribute<CompilerGeneratedAttribute>(false) != null) {
                    /*
                     * skip:
                     *  - non public properties
                     *  - special name properties
                     *  - generic properties
                     *  - with generic parameters
                     *  - compiler generated props
                     */
                    continue;
                }

                // if member already included
                // duplicates may appear, when same properties are present in base entity (from inherited mapping facet) and some interface
                EntityMapping baseEntity = entity.GetParameter<InheritanceEntityParam>().BaseEntity == null ? null : 
                    entity.DataStore.GetEntity(entity.GetParameter<InheritanceEntityParam>().BaseEntity);

                // The walk goes up the base chain and stops at the first base entity that already
                // maps a member with this name, which leaves baseEntity non-null. For example,
                // with the chain Order, Document, Entity, an Id mapped on Entity ends the walk
                // there, so Id is not added. The match is by name only.
                while (baseEntity != null) {
                    MemberMapping alreadyDefinedMember = baseEntity.GetMember(property.Name);
                    if (alreadyDefinedMember != null) {
                        break;
                    }

                    baseEntity = baseEntity.GetParameter<InheritanceEntityParam>().BaseEntity == null ? null : 
                        entity.DataStore.GetEntity(baseEntity.GetParameter<InheritanceEntityParam>().BaseEntity);
                }

                if (baseEntity == null) {
                    ext.AddMember(property);
                }
            }
        }

        private static MethodInfo GetPropertyMethod(PropertyInfo property) {
            if (property.CanRead) {
                return property.GetGetMethod();
            }
            else {
                return property.GetSetMethod();
            }
        }
    }
}

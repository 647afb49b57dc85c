/*
 * Sets the base entity name of an entity mapping by searching its data store for entities mapped
 * to ancestor types. An interface is searched only among its own interfaces, and a value type gets
 * nothing. A class walks its base class chain first and falls back to its interfaces when
 * BaseEntity is still null. In every path, a name is recorded only when exactly one entity is
 * mapped to the chosen ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Entities.Mappings;
using SolmeTix.Entities.Conventions;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Conventions
{
    class BaseTypeConvention : MappingConvention<InheritanceEntityParam>
    {
        public override void Apply(InheritanceEntityParam ext)
        {
            Type entityType = ext.Owner.EntityType;
            if (entityType == null)
                return;
            if (entityType.IsInterface)
            {
                FindBaseTypeFromInterfaces(ext);
                return;
            }
            if (entityType.IsValueType)
                return;

            FindBaseTypeFromBaseClasses(ext);
            if (ext.BaseEntity == null)
                FindBaseTypeFromInterfaces(ext);
        }

        private static void FindBaseTypeFromBaseClasses(InheritanceEntityParam ext)
        {
            EntityMapping entity = ext.Owner;
            Type entityType = entity.EntityType;
            while (entityType != typeof(object))
            {
                // A closed generic type steps to its generic definition before its base type. For
                // example, Foo<int> is followed by Foo<>, then by Foo<>'s base type.
                if (entityType.IsGenericType && !entityType.IsGenericTypeDefinition)
                    entityType = entityType.GetGenericTypeDefinition();
                else
                    entityType = entityType.BaseType;
                IEnumerable<EntityMapping> baseEntities = entity.DataStore.GetEntities(entityType);
                int baseEntityCount = baseEntities.Count();
                // The walk stops at the first ancestor that has any mapped entities. If that
                // ancestor has several, nothing is set and farther ancestors are not tried, so
                // Apply moves on to the interface search.
                if (baseEntityCount > 0)
                {
                    if (baseEntityCount == 1)
                        ext.BaseEntity = baseEntities.ElementAt(0).EntityName;
                    return;
                }
            }
        }

        private static void FindBaseTypeFromInterfaces(InheritanceEntityParam ext)
        {
            EntityMapping entity = ext.Owner;
            Type entityType = entity.EntityType;
            // The candidates are all implemented interfaces. When the entity type is not a generic
            // type definition, each generic interface also adds its generic definition and that
            // definition's interfaces. The hash set removes duplicates.
            List<Type> baseTypes = entityType.GetInterfaces().ToList();
            HashSet<Type> hashTypes = new HashSet<Type>(baseTypes);
            for (int i = 0; i < baseTypes.Count; i++)
            {
                if (baseTypes[i].IsGenericType && !entityType.IsGenericTypeDefinition)
                {
                    Type genericType = baseTypes[i].GetGenericTypeDefinition();
                    hashTypes.Add(genericType);
                    hashTypes.UnionWith(genericType.GetInterfaces());
                }
            }
            if (entityType.IsInterface && entityType.IsGenericType && !entityType.IsGenericTypeDefinition)
            {
                Type genericType = entityType.GetGenericTypeDefinition();
                hashTypes.Add(genericType);
                hashTypes.UnionWith(genericType.GetInterfaces());
            }
            // Only candidates that have at least one mapped entity are kept.
            baseTypes = hashTypes.Where(x => !entity.DataStore.GetEntities(x).IsEmpty()).ToList();
            if (baseTypes.Count == 0)
                return;

            Type baseType = null;
            // Picks the single most derived candidate. On each pass the head is compared with the
            // rest. A candidate that Is the head replaces it and the pass restarts, while a
            // candidate the head Is gets dropped. When a pass leaves the head unchanged, it is a
            // winner. For example, with [IA, IB] where IB Is IA, IB becomes the head, then wins.
            // With unrelated [IA, IC], IA wins, then IC also wins, so the method returns without
            // setting anything.
            while (baseTypes.Count > 0)
            {
                Type curType = baseTypes[0];
                for (int i = 1; i < baseTypes.Count; i++)
                {
                    if (baseTypes[i].Is(curType))
                    {
                        baseTypes[0] = baseTypes[i];
                        baseTypes.RemoveAt(i);
                        break;
                    }
                    else if (curType.Is(baseTypes[i]))
                    {
                        baseTypes.RemoveAt(i);
                        i--;
                    }
                }
                if (curType == baseTypes[0])
                {
                    if (baseType != null)
                        return;
                    baseType = curType;
                    baseTypes.RemoveAt(0);
                }
            }
            var baseEntities = entity.DataStore.GetEntities(baseType);
            int baseEntityCount = baseEntities.Count();
            // With two or more entities mapped to the winning type, BaseEntity is left unset.
            if (baseEntityCount == 1)
                ext.BaseEntity = baseEntities.ElementAt(0).EntityName;
        }
    }
}

/*
 * Describes one mapped entity by its name, its CLR type and its data store mapping, all set only
 * in the constructor. The constructor requires a data store and at least one of name or type, and
 * fills a missing name from the type's MEF type identity.
 */
using System;
using System.ComponentModel.Composition;
using SolmeTix.Utils;
using SolmeTix.Metadata;

namespace SolmeTix.Entities.Mappings
{
    public sealed class EntityMapping : Metadata<EntityMapping>
    {
        internal EntityMapping(string entityName, Type entityType, DataStoreMapping dataStore)
        {
            Guard.Null(() => dataStore);

            // One of name or type is required; without a name, it comes from the type's identity.
            if (entityName == null && entityType == null)
                throw new ArgumentException("Entity name and type are not assigned");
            if (entityName == null)
                entityName = GetEntityName(entityType);

            EntityName = entityName;
            // EntityType stays null when only a name was given, so code reading it must allow for
            // null.
            EntityType = entityType;
            DataStore = dataStore;
        }

        private string GetEntityName(Type entityType)
        {
            return AttributedModelServices.GetTypeIdentity(entityType);
        }

        public string EntityName { get; private set; }
        public Type EntityType { get; private set; }
        public DataStoreMapping DataStore { get; private set; }

        public override string ToString()
        {
            return "Entity '{0}'".FormatWith(EntityName);
        }
    }
}

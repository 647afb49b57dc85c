/*
 * Named store built on a DataStoreMapping. It opens sessions, offers Exists, Create, Update and
 * Clear, and CanPersist checks an entity name and type.
 */
using System;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities
{
    public interface IDataStore : ISessionProvider
    {
        DataStoreMapping Mapping { get; }
        string Name { get; }
        bool Exists { get; }
        void Create();
        void Update();
        void Clear();
        bool CanPersist(string entityName, Type entityType);
    }
}

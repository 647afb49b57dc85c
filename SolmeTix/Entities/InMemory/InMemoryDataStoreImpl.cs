/*
 * Keeps entities in memory, with one generic Repository per mapped entity type, created by
 * reflection from the data store mapping. An existence flag guards the Repositories property:
 * Create or Update set it, and Clear empties every repository and resets it. Sessions are opened
 * over this store. Key generators are chosen per entity hierarchy from the key member's storage
 * type and generation mode, then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;


namespace SolmeTix.Entities.InMemory
{
    internal class InMemoryDataStoreImpl : IDataStore, ISessionProvider
    {
        private DataStoreMapping _mapping;
        private bool _exists;
        private readonly Dictionary<Type, IRepository> _repositories = new Dictionary<Type, IRepository>();
        private Dictionary<Type, IKeyGenerator> _generators = new Dictionary<Type, IKeyGenerator>();

        public InMemoryDataStoreImpl(DataStoreMapping mapping)
        {
            _mapping = mapping;
            _exists = false;

            foreach (var entity in mapping.Entities())
                AddRepository(entity);
        }

        public Dictionary<Type, IRepository> Repositories
        {
            get
            {
                // Until Create or Update has run, or after Clear, reading the repositories throws.
                if (!Exists)
                    throw new Exception("DataStore '{0}' does not created".FormatWith(_mapping.DataStoreName));

                return _repositories;
            }
        }

        private void AddRepository(EntityMapping entity)
        {
            var entityType = entity.EntityType;
            var repositoryType = typeof(Repository<>).MakeGenericType(entityType);
            
            // Repository<T> is built with its EntityMapping as the single constructor argument; if
            // the mapping lists the same entity type twice, Dictionary.Add throws.
            _repositories.Add(entityType, (IRepository)Activator.CreateInstance(repositoryType, entity));
        }

        public string Name
        {
            get { return _mapping.DataStoreName; }
        }

        public bool Exists
        {
            get { return _exists; }
        }

        /// <summary>
        /// Later calls return early until Clear resets the flag. The flag is set before the
        /// initializer runs, so Repositories is readable during it, and it stays set even if the
        /// initializer throws.
        /// </summary>
        public void Create()
        {
            if (_exists)
                return;

            _exists = true;

            var initializer = _mapping.GetParameter<InitializerDataStoreParam>().Initialize;

            if (initializer == null)
                return;

            using (var session = OpenSession())
                initializer(session);
        }

        public void Update()
        {
            _exists = true;
        }

        public void Clear()
        {
            // Uses the field rather than Repositories, which would throw when the store does not
            // exist.
            foreach (var repository in _repositories.Values)
            {
                repository.Clear();
            }
            _exists = false;
        }

        public bool CanPersist(string entityName, Type entityType)
        {
            // Without a name, the check is by exact type among the repository keys; with a name,
            // only the mapping is consulted and entityType is ignored.
            return entityName == null
                ? _repositories.ContainsKey(entityType)
                : _mapping.GetEntity(entityName) != null;
        }

        public ISession OpenSession()
        {
            return new Session(this);
        }

        public IKeyGenerator GetGenerator(Type entityType)
        {
            // One generator per hierarchy: derived types share their root's generator and key mode.
            var root = _mapping.GetEntities(entityType).Select(x => x.RootEntity().EntityType).FirstOrDefault();
            if (root != null)
                entityType = root;

            // Cached per root type, including null results, so unmapped or manually keyed types are
            // resolved only once.
            return _generators.FindOrAdd(entityType, () =>
            {
                // Checked in order: no mapping, no key member or manual key mode give no
                // generator. Then Guid or Guid? keys get a GuidKeyGenerator and Int32 or Int32?
                // keys an IdentityKeyGenerator, while any other key type, such as long or string,
                // also gets none.
                var mapping = _mapping.GetEntities(entityType).FirstOrDefault();

                if (mapping == null)
                    return null;

                var keyMember = mapping.KeyMember();
                if (keyMember == null)
                    return null;

                if (mapping.GetParameter<KeyMemberEntityParam>().KeyGenerationMode == KeyGenerationMode.Manual)
                    return null;

                if (keyMember.StorageType == typeof(Guid) || keyMember.StorageType == typeof(Guid?))
                    return new GuidKeyGenerator();
                if (keyMember.StorageType == typeof(Int32) || keyMember.StorageType == typeof(Int32?))
                    return new IdentityKeyGenerator();

                return null;
            });
        }

        public DataStoreMapping Mapping
        {
            get { return _mapping; }
        }

    }
}

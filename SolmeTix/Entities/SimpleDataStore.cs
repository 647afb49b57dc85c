/*
 * Keeps entities in memory per entity type, with no keys, persistence or change tracking. A lazily
 * built RepositoryProvider holds one repository per type and accepts only the entity types in the
 * mapping. Every session opened here shares that provider, so all sessions see the same objects.
 * Adding an entity to its repository also adds it to the repositories of its [Entity] interfaces
 * and base classes, so queries on a base type include derived entities, and Remove undoes this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;

namespace SolmeTix.Entities
{
    public class SimpleDataStore : IDataStore, ISessionProvider
    {
        private class RepositoryProvider : IRepositoryProvider
        {
            readonly HashSet<Type> _supportedTypes;
            /// <summary>
            /// Holds one SimpleRepository&lt;ENTITY&gt; per entity type, created on first request
            /// and kept until Clear; values are stored as object and cast back in GetRepository.
            /// </summary>
            readonly Dictionary<Type, object> _repositories = new Dictionary<Type, object>();

            public RepositoryProvider(HashSet<Type> supportedTypes)
            {
                _supportedTypes = supportedTypes;
            }

            public void Clear()
            {
                _repositories.Clear();
            }

            public IRepository<ENTITY> GetRepository<ENTITY>()
            {
                var type = typeof(ENTITY);

                // Types outside the allowed set are refused with NotSupportedException instead of
                // getting an empty repository.
                if (!IsSupportedEntityType(type))
                    throw new NotSupportedException("Repository type {0} does not supported by data store".FormatWith(type));

                return (IRepository<ENTITY>)_repositories.FindOrAdd(type, () => new SimpleRepository<ENTITY>(this));
            }

            public bool IsSupportedEntityType(Type entityType)
            {
                // A null set means no restriction; the data store's constructor always passes a
                // set built from its mapping.
                if (_supportedTypes == null)
                    return true;

                return _supportedTypes.Contains(entityType);
            }
        }

        private class Session : ISession
        {
            readonly IRepositoryProvider _provider;

            public Session(IRepositoryProvider provider)
            {
                _provider = provider;
            }

            /// <summary>
            /// Attach, Detach, Refresh, SubmitChanges and Dispose do nothing, because repositories
            /// hold the entity objects themselves and changes to them are visible at once.
            /// </summary>
            public void Attach(object entity)
            {
            }

            public void Detach(object entity)
            {
            }

            public void Refresh(object entity)
            {
            }

            public IRepository<ENTITY> Repository<ENTITY>()
            {
                return _provider.GetRepository<ENTITY>();
            }

            public void SubmitChanges()
            {
            }

            #region IDisposable Members

            public void Dispose()
            {
            }

            #endregion
        }

        private class SimpleRepository<ENTITY> : IRepository<ENTITY>
        {
            readonly IRepositoryProvider _provider;
            OrderedSet<ENTITY> _items;

            public SimpleRepository(IRepositoryProvider provider)
            {
                _provider = provider;
                _items = new OrderedSet<ENTITY>();
            }

            interface IRepository
            {
                bool Add(object entity);
                bool Remove(object entity);
            }

            /// <summary>
            /// Adapts a typed repository to the object-based IRepository, so repositories for
            /// different related types can sit in one list.
            /// </summary>
            class RepositoryWrapper<T> : IRepository
            {
                IRepository<T> _inner;

                public RepositoryWrapper(IRepositoryProvider provider)
                {
                    _inner = provider.GetRepository<T>();
                }

                bool IRepository.Add(object entity)
                {
                    return _inner.Add((T)entity);
                }

                bool IRepository.Remove(object entity)
                {
                    return _inner.Remove((T)entity);
                }
            }

            /// <summary>
            /// Caches related repositories per runtime entity type, built on the first Add or
            /// Remove for that type.
            /// </summary>
            readonly Dictionary<Type, IEnumerable<IRepository>> _repositories = new Dictionary<Type, IEnumerable<IRepository>>();

            IEnumerable<IRepository> GetTypeRelatedRepositories(Type entityType)
            {
                return _repositories.FindOrAdd(entityType, () =>
                {
                    var result = new List<IRepository>();

                    foreach (var interfaceType in entityType.GetInterfaces())
                    {
                        // Only interfaces marked with EntityAttribute and supported by the
                        // provider get a wrapper. RepositoryWrapper<> is nested in the generic
                        // SimpleRepository<ENTITY>, so its open definition takes two type
                        // arguments: ENTITY first, then the related type.
                        if (interfaceType.GetCustomAttribute<EntityAttribute>(false) != null && _provider.IsSupportedEntityType(interfaceType))
                            result.Add((IRepository)Activator.CreateInstance(typeof(RepositoryWrapper<>).MakeGenericType(typeof(ENTITY), interfaceType), _provider));
                    }

                    if (entityType.IsInterface)
                        return result;

                    // Walks base classes up to, but not including, object; for class C : B : A,
                    // both B and A are checked.
                    for (var baseType = entityType.BaseType; baseType != typeof(object) && baseType != null; baseType = baseType.BaseType)
                    {
                        if (baseType.GetCustomAttribute<EntityAttribute>(false) != null && _provider.IsSupportedEntityType(baseType))
                            result.Add((IRepository)Activator.CreateInstance(typeof(RepositoryWrapper<>).MakeGenericType(typeof(ENTITY), baseType), _provider));
                    }

                    return result;
                });
            }

            public IQueryableEntities<ENTITY> Items
            {
                get { return new QueryableEntities<ENTITY>(_items); }
            }

            public bool Add(ENTITY entity)
            {
                // Related repositories are updated only when this set accepted the entity. When a
                // related repository fans out in turn, it reaches repositories that already hold
                // the entity; their Add returns false without fanning out again, which ends the
                // chain.
                if (_items.Add(entity))
                {
                    foreach (var rp in GetTypeRelatedRepositories(entity.GetType()))
                        rp.Add(entity);

                    return true;
                }

                return false;
            }

            public bool Remove(ENTITY entity)
            {
                if (_items.Remove(entity))
                {
                    foreach (var rp in GetTypeRelatedRepositories(entity.GetType()))
                        rp.Remove(entity);

                    return true;
                }

                return false;
            }

            public void Clear()
            {
                // Copying to an array first lets Remove change the set while looping, and going
                // through Remove also takes each entity out of the related repositories.
                var entities = _items.ToArray();

                entities.ForEach(x => Remove(x));
            }

            public ENTITY FindById(object id)
            {
                // No key mapping is used here, so lookups by id are refused.
                throw new NotSupportedException("Simple data store does not supported entity id generation and FindById method in repositories.");
            }
        }

        readonly DataStoreMapping _mapping;
        LazyProperty<RepositoryProvider> _repositoryProvider;

        public SimpleDataStore(DataStoreMapping mapping)
        {
            // The mapping's entity types become the provider's allowed set, captured before the
            // provider is lazily created.
            var persistedTypes = new HashSet<Type>(mapping.Entities().Select(x => x.EntityType));

            _repositoryProvider = new LazyProperty<RepositoryProvider>(() => new RepositoryProvider(persistedTypes));
            _mapping = mapping;
        }

        #region IDataStore Members

        public string Name
        {
            get { return _mapping.DataStoreName; }
        }

        public bool Exists
        {
            get { return true; }
        }

        public void Create()
        {
        }

        public void Update()
        {
        }

        public void Clear()
        {
            // Drops every repository, and new empty ones are created on the next request, so a
            // repository reference obtained before Clear keeps its entities.
            _repositoryProvider.Value.Clear();
        }

        public bool CanPersist(string entityName, Type entityType)
        {
            // Only entityType is checked against the mapping; entityName is ignored.
            return _mapping.GetEntity(entityType) != null;
        }

        #endregion

        #region ISessionProvider Members

        public ISession OpenSession()
        {
            return new Session(_repositoryProvider.Value);
        }

        #endregion

        public DataStoreMapping Mapping
        {
            get { return _mapping; }
        }
    }
}

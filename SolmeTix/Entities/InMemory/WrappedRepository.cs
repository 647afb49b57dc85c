/*
 * Wraps an in-memory repository so that adds and removes pass through a chain of repository
 * actions, while reads go straight to the inner repository. The chain is built once per session:
 * the default action at the bottom, an id-assigning layer when the data store has a key generator
 * for T, and a hierarchy-sync layer on top. The non-generic IRepository members cast and forward
 * to the typed ones.
 */
using System;
using SolmeTix.Utils;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities.InMemory
{
    internal class WrappedRepository<T> : IRepository<T>, IRepository
    {
        private readonly Repository<T> _inner;
        private readonly RepositoryAction<T> _action;

        public WrappedRepository(Repository<T> inner, Session session)
        {
            _inner = inner;
            _action = BuildRepositoryAction(session);
        }

        private RepositoryAction<T> BuildRepositoryAction(Session session)
        {
            RepositoryAction<T> action = new DefaultRepositoryAction<T>(session);
            var keyGenerator = session.DataStore.GetGenerator(typeof(T));

            if (keyGenerator != null)
            {
                action = new IdRepositoryAction<T>(_inner.KeyAccessor, keyGenerator, action);
            }

            // The sync layer wraps last, so it is the first to see every add and remove.
            action = new SyncHierarchyRepositoriesAction<T>(session.DataStore.Mapping, session, action);

            return action;
        }

        public IQueryableEntities<T> Items
        {
            get { return _inner.Items; }
        }

        public bool Add(T entity)
        {
            return _action.AddEntity(entity);
        }

        public bool Remove(T entity)
        {
            return _action.RemoveEntity(entity);
        }

        public void Clear()
        {
            foreach (var item in _inner.Items)
            {
                Remove(item);
            }
        }

        public T FindById(object id)
        {
            return _inner.FindById(id);
        }

        #region IRepository Members

        Type IRepository.EntityType
        {
            get { return typeof(T); }
        }

        bool IRepository.Add(object entity)
        {
            return Add((T)entity);
        }

        bool IRepository.Remove(object entity)
        {
            return Remove((T)entity);
        }

        /// <summary>
        /// Membership is decided by id: the entity's key is read through the inner key accessor,
        /// and the entity counts as present when FindById returns non-null.
        /// </summary>
        bool IRepository.Contains(object entity)
        {
            var id = _inner.KeyAccessor.GetValue(entity);

            return FindById(id) != null;
        }

        void IRepository.Clear()
        {
            Clear();
        }

        #endregion
    }
}

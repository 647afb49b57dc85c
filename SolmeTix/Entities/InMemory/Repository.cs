/*
 * Stores entities of one type in memory, keyed by the value that the mapping's key member accessor
 * reads from each entity. The constructor resolves that accessor once. Add, Remove, FindById and
 * the non-generic IRepository members all go through the same key, so two distinct objects with
 * equal keys count as one entity.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;

namespace SolmeTix.Entities.InMemory
{
    class Repository<T>: IRepository<T>, IRepository
    {
        public readonly EntityMapping Mapping;
        public readonly IMemberAccessor KeyAccessor;
        /// <summary>
        /// Holds at most one entity per key, with keys compared by the dictionary's default
        /// equality.
        /// </summary>
        readonly Dictionary<object, T> _items = new Dictionary<object, T>();

        public Repository(EntityMapping mapping)
        {
            Mapping = mapping;

            var key = Mapping.KeyMember();

            Guard.Null(() => key);

            var keyAccessor = key.GetParameter<MemberAccessorMemberParam>().Accessor;

            Guard.Null(() => keyAccessor);

            KeyAccessor = keyAccessor;
        }

        #region IRepository Members

        public IQueryableEntities<T> Items
        {
            get { return new QueryableEntities<T>(_items.Values); }
        }

        public bool Add(T entity)
        {
            var id = KeyAccessor.GetValue(entity);

            // A second entity with a key equal to a stored one is rejected with false, and the
            // stored entity is kept rather than overwritten.
            if (_items.ContainsKey(id))
                return false;

            _items.Add(id, entity);
            
            return true;
        }

        public bool Remove(T entity)
        {
            var id = KeyAccessor.GetValue(entity);

            return _items.TryRemove(id);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public T FindById(object id)
        {
            return _items.FindOrDefault(id);
        }

        #endregion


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

        void IRepository.Clear()
        {
            Clear();
        }

        bool IRepository.Contains(object entity)
        {
            // Membership is checked by key only, so a different instance with an equal key also
            // reports true.
            var id = KeyAccessor.GetValue(entity);

            return _items.ContainsKey(id);
        }

        #endregion
    }
}

/*
 * A data store whose create, update and clear operations do nothing and which always reports that
 * it exists. Its sessions only hand out repositories from the injected IRepositoryProvider, and
 * attach, detach, refresh, submit and dispose on a session do nothing either. Whether an entity
 * can be persisted is decided solely by the DataStoreMapping.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities
{
    public class ExternalReadonlyDataStore : IDataStore
    {
        readonly DataStoreMapping _mapping;
        readonly IRepositoryProvider _provider;

        public ExternalReadonlyDataStore(DataStoreMapping cfg, IRepositoryProvider provider)
        {
            this._mapping = cfg;
            this._provider = provider;
        }

        public DataStoreMapping Mapping
        {
            get { return _mapping; }
        }

        public virtual string Name
        {
            get { return _mapping.DataStoreName; }
        }

        public virtual bool Exists
        {
            get { return true; }
        }

        public virtual void Create()
        {
        }

        public virtual void Update()
        {
        }

        public void Clear()
        {
        }

        /// <summary>
        /// With no entity name, the type qualifies if the mapping lists any entity for it;
        /// otherwise the name alone decides and entityType is ignored.
        /// </summary>
        public bool CanPersist(string entityName, Type entityType)
        {
            if (entityName == null)
            {
                return _mapping.GetEntities(entityType).FirstOrDefault() != null;
            }
            else
            {
                return _mapping.GetEntity(entityName) != null;
            }
        }

        /// <summary>
        /// Each call returns a new session around the same provider; no state is kept between
        /// sessions.
        /// </summary>
        public ISession OpenSession()
        {
            return new Session(_provider);
        }


        class Session : ISession
        {
            IRepositoryProvider _provider;

            public Session(IRepositoryProvider provider)
            {
                _provider = provider;
            }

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

            public void Dispose()
            {
                
            }

        }

    }

    
}

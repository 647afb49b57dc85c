/*
 * Data store that forwards everything to an in-memory store built from the mapping. Sessions it
 * opens wrap the inner session and submit right after Attach, Detach, and every repository Add,
 * Remove or Clear that goes through, so changes reach the inner store without an explicit
 * SubmitChanges. Transaction calls are passed on by casting the inner session to ITransactionable.
 * Refresh, FindById and Items pass straight through with no submit.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Entities.Mappings;
using System.ComponentModel.Composition;

namespace SolmeTix.Entities
{
    public class SimpleDataStoreNew : IDataStore, ISessionProvider
    {
        private IDataStore _innerDataStore;

        public SimpleDataStoreNew(DataStoreMapping cfg)
        {
            // The inner store is in-memory whatever the mapping holds.
            _innerDataStore = new InMemory.InMemoryDataStore(cfg);
        }

        /// <summary>
        /// Members are explicit interface implementations, reachable only through IDataStore or
        /// ISessionProvider.
        /// </summary>
        DataStoreMapping IDataStore.Mapping
        {
            get { return _innerDataStore.Mapping; }
        }

        String IDataStore.Name
        {
            get { return _innerDataStore.Name; }
        }

        Boolean IDataStore.Exists
        {
            get { return _innerDataStore.Exists; }
        }

        void IDataStore.Create()
        {
            _innerDataStore.Create();
        }

        void IDataStore.Update()
        {
            _innerDataStore.Update();
        }

        void IDataStore.Clear()
        {
            _innerDataStore.Clear();
        }

        Boolean IDataStore.CanPersist(String entityName, Type entityType)
        {
            return _innerDataStore.CanPersist(entityName, entityType);
        }

        ISession ISessionProvider.OpenSession()
        {
            // Wrapping the inner session is what adds the immediate submits.
            return new Session(_innerDataStore.OpenSession());
        }

        class Session : ISession, ITransactionable
        {
            private ISession _innerSession;

            public Session(ISession session)
            {
                _innerSession = session;
            }

            void ISession.Attach(Object entity)
            {
                _innerSession.Attach(entity);
                // Submitted at once, so the attach is not held pending.
                SubmitChanges();
            }

            void ISession.Detach(Object entity)
            {
                _innerSession.Detach(entity);
                // Detach is also submitted at once.
                SubmitChanges();
            }

            void ISession.Refresh(Object entity)
            {
                _innerSession.Refresh(entity);
            }

            IRepository<ENTITY> ISession.Repository<ENTITY>()
            {
                // The repository keeps this wrapper so its writes submit through the same session.
                return new RepositoryImpl<ENTITY>(_innerSession.Repository<ENTITY>(), this);
            }

            /// <summary>
            /// Public so RepositoryImpl can call it through the Session type.
            /// </summary>
            public void SubmitChanges()
            {
                _innerSession.SubmitChanges();
            }

            void IDisposable.Dispose()
            {
                _innerSession.Dispose();
            }

			/// <summary>
			/// A hard cast: if the inner session is not ITransactionable this throws
			/// InvalidCastException.
			/// </summary>
			void ITransactionable.BeginTransaction()
			{
				((ITransactionable)_innerSession).BeginTransaction();
			}

			void ITransactionable.CommitTransaction()
			{
				((ITransactionable)_innerSession).CommitTransaction();
			}

			void ITransactionable.RollbackTransaction()
			{
				((ITransactionable)_innerSession).RollbackTransaction();
			}
		}

        /// <summary>
        /// Repository that submits through the owning session after each change the inner
        /// repository accepts.
        /// </summary>
        class RepositoryImpl<ENTITY> : IRepository<ENTITY>
        {
            private IRepository<ENTITY> _internalRepository;
            private Session _session;

            public IQueryableEntities<ENTITY> Items
            {
                get { return _internalRepository.Items; }
            }

            public RepositoryImpl(IRepository<ENTITY> repository, Session session)
            {
                _internalRepository = repository;
                _session = session;
            }

            public ENTITY FindById(Object id)
            {
                return _internalRepository.FindById(id);
            }

            public Boolean Add(ENTITY entity)
            {
                // A submit follows only when the inner Add reports true; on false nothing is
                // submitted and false is returned.
                if (_internalRepository.Add(entity))
                {
                    _session.SubmitChanges();
                    return true;
                }
                return false;
            }

            public Boolean Remove(ENTITY entity)
            {
                // Same rule as Add: submit only when the inner Remove succeeded.
                if (_internalRepository.Remove(entity))
                {
                    _session.SubmitChanges();
                    return true;
                }
                return false;
            }

            public void Clear()
            {
                // Clear returns nothing, so the submit always follows it.
                _internalRepository.Clear();
                _session.SubmitChanges();
            }
        }
    }
}

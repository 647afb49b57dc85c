/*
 * Gives one session over several data stores. For an entity type it finds the first data store
 * that persists it, opens one inner session per store name, and caches that session by both type
 * and name. Entity calls and repositories go to that session, while SubmitChanges and Dispose go
 * to every open session. Transactions are counted by nesting depth, and an inner session that
 * joins late is begun as many times as the current depth so its commits balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Entities
{
    public class CrossDataStoreSession : ICrossDataStoreSession, ITransactionable
    {
        private readonly IPersistentModel _pm;
        /// <summary>
        /// Several entity types can map to the same session object here, since it comes from the
        /// name cache.
        /// </summary>
        private readonly Dictionary<Type, ISession> _sessionsByType = new Dictionary<Type, ISession>();
        /// <summary>
        /// One session per data store name; this is the list that SubmitChanges, Dispose and
        /// BeginTransaction walk.
        /// </summary>
        private readonly Dictionary<string, ISession> _sessions = new Dictionary<string, ISession>();

        public CrossDataStoreSession(IPersistentModel model)
        {
            _pm = model;
        }

        private ISession GetSession(Type entityType)
        {
            // When several data stores accept the type only the first is used; none at all throws.
            var session = _sessionsByType.FindOrAdd(entityType, () =>
            {
                var dataStore = _pm.GetDataStores(entityType).FirstOrDefault();
                if (dataStore == null) throw new Exception("Unknown persistent type {0}".FormatWith(entityType.FullName));
                return _sessions.FindOrAdd(dataStore.Name, () => dataStore.OpenSession());
            });
            // Runs on cached lookups too; inside a transaction it joins a not-yet-joined session,
            // otherwise it returns at once.
            AttachToTransaction(session);
            return session;
        }

        private void ForEachSession(Action<ISession> action)
        {
            foreach (var pair in _sessions)
            {
                action(pair.Value);
            }
        }

        public void Attach(object entity)
        {
            Guard.Null(() => entity);
            GetSession(entity.GetType()).Attach(entity);
        }

        public void Detach(object entity)
        {
            Guard.Null(() => entity);
            GetSession(entity.GetType()).Detach(entity);
        }

        public void Refresh(object entity)
        {
            Guard.Null(() => entity);
            GetSession(entity.GetType()).Refresh(entity);
        }


        public IRepository<ENTITY> Repository<ENTITY>()
        {
            var innerSession = GetSession(typeof(ENTITY));
            // The inner repository is wrapped in a TransactionalRepository before being handed
            // out.
            return new TransactionalRepository<ENTITY>(innerSession.Repository<ENTITY>());
        }

        public IRepository<ENTITY> Repository<ENTITY>(string dataStoreName)
        {
            var dataStore = _pm.GetDataStore(dataStoreName);
            // Opened by name without going through the type cache, but shared with it through the
            // name key.
            var session = _sessions.FindOrAdd(dataStoreName, () => dataStore.OpenSession());
            AttachToTransaction(session);
            return new TransactionalRepository<ENTITY>(session.Repository<ENTITY>());
        }

        public void SubmitChanges()
        {
            ForEachSession(s => s.SubmitChanges());
        }

        public void Dispose()
        {
            ForEachSession(s => s.Dispose());
            // Only the session caches are cleared; the transaction depth and joined set are left
            // as they are.
            _sessionsByType.Clear();
            _sessions.Clear();
        }

        /// <summary>
        /// Nesting depth is counted here. Each begin begins every open inner session; one opened
        /// later is begun when first used inside a transaction.
        /// </summary>
        private int _trnNestingLevel;
        /// <summary>
        /// Inner sessions already begun up to the current depth.
        /// </summary>
        private HashSet<ITransactionable> _sessionsInTrn = new HashSet<ITransactionable>();

        private bool inTransaction
        {
            get { return _trnNestingLevel > 0; }
        }

        private void AttachToTransaction(ISession session)
        {
            if (!inTransaction) return;

            var s = session as ITransactionable;
            if ((s == null) || _sessionsInTrn.Contains(s)) return;

            // Example: at depth 2 a newly used session gets BeginTransaction twice, so the two
            // later commits or rollbacks end it at depth 0 like the others.
            for (var i = 0; i < _trnNestingLevel; i++) s.BeginTransaction();
            _sessionsInTrn.Add(s);
        }

        void ITransactionable.BeginTransaction()
        {
            _trnNestingLevel++;
            // Joined sessions get one more level first; then open sessions not yet joined are
            // begun to the full new depth. In the reverse order a newly joined session would be
            // begun one extra time.
            _sessionsInTrn.ForEach(session => session.BeginTransaction());
            ForEachSession(AttachToTransaction);
        }

        void ITransactionable.CommitTransaction()
        {
            // An unbalanced commit throws before the depth or any inner session is touched.
            if (!inTransaction) throw new InvalidOperationException("Session is not in transaction;");

            _trnNestingLevel--;
            _sessionsInTrn.ForEach(session => session.CommitTransaction());
            // Leaving the outermost level empties the set, so the next transaction joins sessions
            // afresh.
            if (!inTransaction) _sessionsInTrn.Clear();
        }

        void ITransactionable.RollbackTransaction()
        {
            if (!inTransaction) throw new InvalidOperationException("Session is not in transaction;");

            _trnNestingLevel--;
            _sessionsInTrn.ForEach(session => session.RollbackTransaction());
            // Like commit: each joined session is rolled back one level, and the set empties at
            // depth 0.
            if (!inTransaction) _sessionsInTrn.Clear();
        }
    }
}

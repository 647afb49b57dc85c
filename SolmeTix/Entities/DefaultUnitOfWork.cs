/*
 * Unit of work that opens a transaction on the current command manager, and also on the session
 * when it is ITransactionable. SubmitChanges commits them; Dispose without a submit rolls them
 * back. A thread-static counter tracks nesting, and only the instance created at level one takes
 * the session.
 */
namespace SolmeTix.Entities
{
    using System;
    using SolmeTix.Commands;

    public class DefaultUnitOfWork : IUnitOfWork
    {
        #region Fields
        private bool _isDisposed;
        private readonly ICommandManager _cm;
        private readonly ISession _session;
        private bool _isCompleted;

        /// <summary>
        /// Per-thread count of undisposed units of work, raised in the constructor and lowered once
        /// in Dispose.
        /// </summary>
        [ThreadStatic]
        private static int _currentNestingLevel;
        #endregion
        #region Properties
        protected bool IsCompleted
        {
            get { return _isCompleted; }
        }
        #endregion
        
        #region Constructor
        public DefaultUnitOfWork()
        {
            _currentNestingLevel++;

            _cm = CommandManager.Current;

            // Nested units get no session, so for them the ITransactionable casts yield null and
            // only the command manager transaction is opened.
            if (_currentNestingLevel == 1)
            {
                _session = PersistentModel.CurrentSession;
            }

            var t = _session as ITransactionable;
            if (t != null)
            {
                t.BeginTransaction();
            }
            _cm.BeginTransaction();
        }
        #endregion

        #region Public and Protecded methods
        public void SubmitChanges()
        {
            OnSubmitChanges();

            _cm.CommitTransaction();

            _isCompleted = true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // Set first so repeated Dispose calls leave the nesting count unchanged.
            _isDisposed = true;
            _currentNestingLevel--;

            // _isCompleted is set only after CommitTransaction returns, so a submit that throws
            // still ends in rollback here.
            if (_isCompleted)
            {
                OnDispose();
                return;
            }

            _cm.RollbackTransaction();

            OnCancelChanges();
            OnDispose();
        }

        #endregion
        #endregion

        #region Virtual methods
        protected virtual void OnSubmitChanges()
        {
            // The level is checked at submit time, so the session is submitted only while this is
            // the only open unit of work on the thread.
            if (_currentNestingLevel == 1)
            {
                _session.SubmitChanges();
            }

            var t = _session as ITransactionable;
            if (t != null)
            {
                t.CommitTransaction();
            }
        }
        
        protected virtual void OnCancelChanges()
        {
            var t = _session as ITransactionable;
            if (t != null)
            {
                t.RollbackTransaction();
            }
        }

        protected virtual void OnDispose() { }
        #endregion
    }
}

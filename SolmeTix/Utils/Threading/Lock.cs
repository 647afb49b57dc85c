/*
 * Thin wrapper around ReaderWriterLockSlim that forwards enter and exit calls for read,
 * upgradeable and write modes. Disposal happens at most once, through Dispose or the finalizer,
 * and disposes the inner lock.
 */
using System;
using System.Threading;

namespace SolmeTix.Utils.Threading
{
    public class Lock : IDisposable
    {
        private int _isDisposed;
        private ReaderWriterLockSlim _lock;

        public Lock() : this(false) { }

        /// <summary>
        /// With supportRecursion true, the same thread can re-enter a lock it already holds. With
        /// false, re-entry throws LockRecursionException.
        /// </summary>
        public Lock(bool supportRecursion)
        {
            _lock = new ReaderWriterLockSlim(supportRecursion ? LockRecursionPolicy.SupportsRecursion : LockRecursionPolicy.NoRecursion);
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The compare-and-swap on _isDisposed lets only the first caller, from any thread, dispose
        /// the inner lock. Later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Interlocked.CompareExchange(ref _isDisposed, 1, 0) == 0)
            {
                _lock.Dispose();
            }
        }

        #endregion

        public void EnterReadLock()
        {
            _lock.EnterReadLock();
        }

        public void EnterUpgradableReadLock()
        {
            _lock.EnterUpgradeableReadLock();
        }

        public void EnterWriteLock()
        {
            _lock.EnterWriteLock();
        }

        public void ExitReadLock()
        {
            _lock.ExitReadLock();
        }

        public void ExitWriteLock()
        {
            _lock.ExitWriteLock();
        }

        public void ExitUpgradableReadLock()
        {
            _lock.ExitUpgradeableReadLock();
        }

        ~Lock()
        {
            Dispose(false);
        }
    }
}

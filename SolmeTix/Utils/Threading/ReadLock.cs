/*
 * Takes a read lock on a Lock when constructed and releases it when disposed, so the lock's scope
 * can be tied to a using block.
 */
using System;
using System.Threading;

namespace SolmeTix.Utils.Threading
{
    public class ReadLock : IDisposable
    {
        private int _isDisposed;
        private readonly Lock _lock;

        public ReadLock(Lock @lock)
        {
            _lock = @lock;
            _lock.EnterReadLock();
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The Interlocked guard makes sure ExitReadLock runs only once, however many times Dispose
        /// is called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Interlocked.CompareExchange(ref _isDisposed, 1, 0) == 0)
            {
                _lock.ExitReadLock();
            }
        }

        #endregion

        ~ReadLock()
        {
            Dispose(false);
        }
    }
}

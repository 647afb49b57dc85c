/*
 * Keeps per-instance key/value context data in a Dictionary guarded by a ReaderWriterLockSlim, so
 * reads can run in parallel while writes are exclusive. Null keys are stored under a private
 * sentinel object, because Dictionary rejects null keys. After Dispose, every operation does
 * nothing and reads report a miss; disposable values are disposed once.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SolmeTix.Utils
{
    public class MultyThreadContextStorage : IContextStorage, IDisposable
    {
        private readonly Dictionary<object, object> _data = new Dictionary<object, object>();
        private readonly ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();
        /// <summary>
        /// A static sentinel shared by all instances. It is never handed out, so it cannot collide
        /// with a caller's key.
        /// </summary>
        private static readonly object _nullKey = new object();
        private volatile bool _isDisposed = false;


        public MultyThreadContextStorage() { }

        #region IContextStorage Members

        public bool Remove(object key)
        {
            if (_isDisposed)
                return false;
            // Only one thread can hold the upgradeable read lock at a time, so the ContainsKey
            // check and the Remove cannot interleave with another remover. Plain readers keep
            // running until the write lock is taken.
            rwl.EnterUpgradeableReadLock();
            try
            {
                if (!_data.ContainsKey(key ?? _nullKey))
                    return false;
                rwl.EnterWriteLock();
                try
                {
                    _data.Remove(key ?? _nullKey);
                }
                finally
                {
                    rwl.ExitWriteLock();
                }
                return true;
            }
            finally
            {
                rwl.ExitUpgradeableReadLock();
            }
        }

        public void Clear()
        {
            if (_isDisposed)
                return;
            rwl.EnterWriteLock();
            try
            {
                _data.Clear();
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        public void AddOrReplace(object key, object value)
        {
            if (_isDisposed)
                return;
            rwl.EnterWriteLock();
            try
            {
                _data[key ?? _nullKey] = value;
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        public bool TryGetValue(object key, out object value)
        {
            // The out value is assigned before the disposed check, so it is null on every false
            // return.
            value = null;
            if (_isDisposed)
                return false;
            rwl.EnterReadLock();
            try
            {
                return _data.TryGetValue(key ?? _nullKey, out value);
            }
            finally
            {
                rwl.ExitReadLock();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (_isDisposed)
                return;
            // The flag is set before the values are disposed, so a second Dispose returns early.
            _isDisposed = true;

            foreach (object data in _data.Values)
            {
                IDisposable disposableData = data as IDisposable;
                if (disposableData != null)
                    disposableData.Dispose();
            }
        }

        #endregion
    }
}

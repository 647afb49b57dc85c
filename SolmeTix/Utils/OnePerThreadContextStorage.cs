/*
 * Gives each thread its own key-value dictionary, which the Data property picks from the calling
 * thread. Entries are keyed by ManagedThreadId and remember their thread through a weak reference,
 * so a reused id or a collected thread gets a fresh dictionary. Null keys are mapped to a private
 * sentinel object because Dictionary rejects null keys.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SolmeTix.Utils
{
    public class OnePerThreadContextStorage : IContextStorage, IDisposable
    {
        #region Properties

        private readonly Dictionary<int, ThreadStorage> _storages = new Dictionary<int, ThreadStorage>();

        private Dictionary<object, object> Data
        {
            get
            {
                var thread = Thread.CurrentThread;
                // The upgradeable lock reads the map and can be raised to a write lock without
                // being released when a new entry is needed.
                _lock.EnterUpgradeableReadLock();
                try
                {
                    var storage = _storages.FindOrDefault(thread.ManagedThreadId);
                    // A missing entry, a collected thread (Target null) or a different thread with
                    // the same id all lead to a new, empty storage that replaces the old one.
                    if (storage == null || !ReferenceEquals(storage.Thread, thread))
                    {
                        _lock.EnterWriteLock();
                        try
                        {
                            storage = new ThreadStorage(thread);
                            _storages[thread.ManagedThreadId] = storage;
                        }
                        finally
                        {
                            _lock.ExitWriteLock();
                        }
                    }

                    // The dictionary is returned and used after the lock is released; only the
                    // calling thread receives this dictionary.
                    return storage.Storage;
                }
                finally
                {
                    _lock.ExitUpgradeableReadLock();
                }
            }
        }

        #endregion

        #region IContextStorage

        public void AddOrReplace(object key, object value)
        {
            Data[key ?? _nullKey] = value;
        }

        public bool TryGetValue(object key, out object value)
        {
            return Data.TryGetValue(key ?? _nullKey, out value);
        }

        public bool Remove(object key)
        {
            // Each use of Data repeats the lookup under the lock, so this method takes the lock
            // twice.
            if (!Data.ContainsKey(key ?? _nullKey))
                return false;
            Data.Remove(key ?? _nullKey);
            return true;
        }

        public void Clear()
        {
            Data.Clear();
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
        }

        #endregion

        #region Nested

        private class ThreadStorage
        {
            public ThreadStorage(Thread thread)
            {
                _thread = new WeakReference(thread);
                _storage = new Dictionary<object, object>();
            }

            public Thread Thread
            {
                get { return (Thread) _thread.Target; }
            }

            public Dictionary<object, object> Storage
            {
                get { return _storage; }
            }

            #region Fields

            private readonly WeakReference _thread;
            private readonly Dictionary<object, object> _storage;

            #endregion
        }

        #endregion

        #region Fields

        private static readonly object _nullKey = new object();
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        #endregion
    }
}

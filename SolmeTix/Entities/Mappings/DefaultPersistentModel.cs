/*
 * Builds its data stores lazily from configuration on the first read of DataStores and hands out
 * cross-data-store sessions. The current session is stored in Context.Current under a shared
 * static key.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
    class DefaultPersistentModel : IPersistentModel, ISessionProvider
    {
        static readonly object _currentSessionKey = ContextKeys.CurrentSessionKey;

        readonly PersistentModelConfig _config;
        Dictionary<string, IDataStore> _dataStores;

        /// <summary>
        /// Because lock is reentrant, a build that reads DataStores again on the same thread gets
        /// past the lock. This flag then makes that read throw InvalidOperationException instead of
        /// recursing.
        /// </summary>
        volatile bool _underConstruction;

        public DefaultPersistentModel(PersistentModelConfig config)
        {
            Guard.Null(() => config);

            _config = config;
        }
        #region IPersistentModel Members

        public IEnumerable<IDataStore> DataStores
        {
            get
            {
                // Once built, the dictionary is returned without locking.
                if (_dataStores != null)
                    return _dataStores.Values;

                lock (this)
                {
                    if (_dataStores != null)
                        return _dataStores.Values;
                    if (_underConstruction)
                        throw new InvalidOperationException("PersistentModel under construction.");

                    _underConstruction = true;
                    
                    try
                    {
                        var dataStores = new Dictionary<string, IDataStore>();
                        foreach (var dataStoreConfig in _config.GetParameter<DataStoresPersistentModelParam>().DataStores)
                        {
                            var dataStore = dataStoreConfig.BuildDataStore();
                            // Dictionary.Add throws on a duplicate store name. The exception
                            // leaves _dataStores null, so the next read retries the whole build.
                            dataStores.Add(dataStore.Name, dataStore);
                        }
                        // The field is assigned only after every store is built, so readers on the
                        // unlocked path never see a partly filled dictionary.
                        _dataStores = dataStores;
                        return _dataStores.Values;
                    }
                    finally
                    {
                        _underConstruction = false;
                    }
                }
            }
        }

        public ICrossDataStoreSession OpenSession()
        {
            return new CrossDataStoreSession(this);
        }

        public ICrossDataStoreSession CurrentSession
        {
            get
            {
                // OpenSession is passed as a factory, so a session is created only when the
                // context has none under the key.
                return Context.Current.FindOrAdd<ICrossDataStoreSession>(_currentSessionKey, () => OpenSession());
            }
            set
            {
                Context.Current.AddOrReplace(_currentSessionKey, value);
            }
        }

        #endregion

        #region IPersistentModel Members

        /// <summary>
        /// The explicit ISessionProvider member returns the same kind of cross-data-store session
        /// as the public OpenSession.
        /// </summary>
        ISession ISessionProvider.OpenSession()
        {
            return OpenSession();
        }

        #endregion

    }
}

/*
 * Caches generated proxy types by generation context and generated type, building each one at most
 * once. A read lock serves the common hit. On a miss, the write lock is taken and the map is
 * checked again, since another thread may have built the type between the two locks, before
 * generation runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Proxy.Generators;
using SolmeTix.Utils;
using System.Threading;

namespace SolmeTix.Proxy
{
    [Export(typeof(IProxyGenerator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ProxyGenerator : IProxyGenerator
    {
        Dictionary<Pair<string, Type>, Type> _map = new Dictionary<Pair<string, Type>, Type>();

        /// <summary>
        /// Static, while the map belongs to the instance. Because of NoRecursion, generation must
        /// not call back into GetProxyType on the same thread, or taking the lock again throws.
        /// </summary>
        static ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        public const string ProxyAssemblyName = "~ProxiesAssembly";
        volatile int _typeCounter;

        public Type GetProxyType(ProxyConfiguration config)
        {
            Guard.Null(() => config);
            var typeKey = new Pair<string, Type>(config.GenerationContext, config.GeneratedType);
            _lock.EnterReadLock();
            Type type;
            bool haveProxy;
            try
            {
                haveProxy = _map.TryGetValue(typeKey, out type);
            }
            finally
            {
                _lock.ExitReadLock();
            }
            if (!haveProxy)
            {
                _lock.EnterWriteLock();

                try
                {
                    if (!_map.TryGetValue(typeKey, out type))
                    {
                        // The counter is read and incremented under the write lock, so each
                        // generated type gets a distinct id.
                        var genInfo = new ProxyGenerationInfo
                        {
                            TypeId = _typeCounter++,
                            GenerationType = config.GeneratedType,
                            BaseType = config.BaseType(),
                            Aspects = config.Aspects()
                        };
                        ContentBuilderService.Build("ProxyGenerator", config, genInfo);
                        type = genInfo.GeneratedType;
                        _map.Add(typeKey, type);
                    }
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
            }
            return type;
        }
    }
}

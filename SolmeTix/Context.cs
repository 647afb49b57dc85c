/*
 * Exposes the current IContextStorage through a swappable delegate. Until SetProvider is called,
 * the first read of Current resolves an IContextStorageProvider and swaps in its
 * GetCurrentStorage. Later reads skip that lookup, but each read still asks the provider again.
 */
using SolmeTix.Utils;
using System;

namespace SolmeTix
{
    public static class Context
    {
        private static Func<IContextStorage> getDataStorage = Default;

        private static IContextStorage Default()
        {
            var provider = Type<IContextStorageProvider>.GetInstance();

            getDataStorage = provider.GetCurrentStorage;

            return getDataStorage.Invoke();
        }

        public static void SetProvider(Func<IContextStorage> provider)
        {
            Guard.Null(() => provider);

            getDataStorage = provider;
        }

        public static IContextStorage Current
        {
            get { return getDataStorage.Invoke(); }
        }
    }
}

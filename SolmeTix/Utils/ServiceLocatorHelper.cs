/*
 * FastKey holds only a hash code taken from a key object, and the extension methods wrap
 * IServiceLocator lookups. The Try variants turn any exception, including a failed cast to T, into
 * false or null. The GetInstance and GetAllInstances variants let exceptions propagate and pass a
 * null key when none is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Utils
{
    public class FastKey
    {
        /// <summary>
        /// Without a key, the hash comes from a new Guid.
        /// </summary>
        public FastKey() : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Only the hash code is kept. Equals is not overridden, so two FastKeys built from the
        /// same key hash alike but still compare unequal.
        /// </summary>
        public FastKey(object key)
        {
            Guard.Null(() => key);
            hashCode = key.GetHashCode();
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        private readonly int hashCode;
    }
}

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ServiceLocatorExtentions
    {
        public static bool TryGetInstance<T>(this SolmeTix.IServiceLocator serviceLocator, out T service)
        {
            return TryGetInstance(serviceLocator, null, out service);
        }

        public static bool TryGetInstance<T>(this SolmeTix.IServiceLocator serviceLocator, string key, out T service)
        {
            Guard.Null(() => serviceLocator);
            try
            {
                service = (T) serviceLocator.GetInstance(typeof (T), key);
                // A null result also counts as failure, so a registration that resolves to null
                // returns false.
                return service != null;
            }
            catch
            {
                service = default(T);
                return false;
            }
        }

        public static object TryGetInstance(this SolmeTix.IServiceLocator serviceLocator, Type serviceType, string key)
        {
            Guard.Null(() => serviceLocator);
            try
            {
                return serviceLocator.GetInstance(serviceType, key);
            }
            catch
            {
                return null;
            }
        }

        public static object TryGetInstance(this SolmeTix.IServiceLocator serviceLocator, Type serviceType)
        {
            return TryGetInstance(serviceLocator, serviceType, null);
        }

        public static object GetInstance(this SolmeTix.IServiceLocator serviceLocator, Type serviceType)
        {
            Guard.Null(() => serviceLocator);
            Guard.Null(() => serviceType);
            return serviceLocator.GetInstance(serviceType, null);
        }

        public static T GetInstance<T>(this SolmeTix.IServiceLocator serviceLocator)
        {
            Guard.Null(() => serviceLocator);
            return (T) serviceLocator.GetInstance(typeof (T), null);
        }

        public static T GetInstance<T>(this SolmeTix.IServiceLocator serviceLocator, string key)
        {
            Guard.Null(() => serviceLocator);
            return (T) serviceLocator.GetInstance(typeof (T), key);
        }

        public static IEnumerable<T> GetAllInstances<T>(this SolmeTix.IServiceLocator serviceLocator)
        {
            Guard.Null(() => serviceLocator);
            // Cast is deferred, so a wrong element type throws only when the result is enumerated.
            return serviceLocator.GetAllInstances(typeof (T)).Cast<T>();
        }
    }
}

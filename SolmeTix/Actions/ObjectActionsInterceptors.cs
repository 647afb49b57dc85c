/*
 * Keeps a static registry of object interceptors keyed by instance, then by ObjectActionType, then
 * by string key. Setting a key overwrites any earlier interceptor, and lookups return null at the
 * first missing level. Removal prunes inner dictionaries once they become empty.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
    internal static class ObjectActionsInterceptors
    {
        /// <summary>
        /// Instances are dictionary keys, so they are matched by their Equals and GetHashCode and
        /// stay referenced here until their last interceptor is removed.
        /// </summary>
        private static Dictionary<object, Dictionary<ObjectActionType, Dictionary<string, IObjectInterceptor>>> _map = new Dictionary<object, Dictionary<ObjectActionType, Dictionary<string, IObjectInterceptor>>>();

        public static void SetInterceptor(object instance, ObjectActionType type, string key, IObjectInterceptor interceptor)
        {
            var interceptors = _map.FindOrAdd(instance, () => new Dictionary<ObjectActionType, Dictionary<string, IObjectInterceptor>>()).FindOrAdd(type, () => new Dictionary<string, IObjectInterceptor>());

            interceptors[key] = interceptor;
        }

        public static IObjectInterceptor GetInterceptor(object instance, ObjectActionType type, string key)
        {
            var interceptorsByType = _map.FindOrDefault(instance);

            if (interceptorsByType == null)
            {
                return null;
            }

            var interceptorsByKey = interceptorsByType.FindOrDefault(type);

            if (interceptorsByKey == null)
            {
                return null;
            }

            return interceptorsByKey.FindOrDefault(key);
        }

        public static void RemoveInterceptor(object instance, ObjectActionType type, string key)
        {
            var interceptorsByType = _map.FindOrDefault(instance);

            if (interceptorsByType == null)
            {
                return;
            }

            var interceptorsByKey = interceptorsByType.FindOrDefault(type);

            if (interceptorsByKey == null)
            {
                return;
            }

            // When the key was not present, nothing else is touched; otherwise an emptied per-type
            // dictionary is dropped, and then the instance itself once it has no types left.
            if (!interceptorsByKey.TryRemove(key))
            {
                return;
            }

            if(interceptorsByKey.Count == 0)
            {
                interceptorsByType.Remove(type);
            }

            if (interceptorsByType.Count == 0)
            {
                _map.Remove(instance);
            }
        }
    }
}

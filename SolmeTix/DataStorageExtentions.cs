/*
 * Lookup helpers over IContextStorage that cast whatever is stored under a key to the requested
 * type, either creating and storing a value on a miss or falling back to a default.
 */
using System;

using SolmeTix;

namespace SolmeTix
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class DataStorageExtentions
    {
        public static T FindOrAdd<T>(this SolmeTix.Utils.IContextStorage storage, object key, Func<T> factory)
        {
            object val;
            if (!storage.TryGetValue(key, out val))
            {
                // The factory runs only on a miss, and its result is stored before being returned.
                val = factory();
                storage.AddOrReplace(key, val);
            }
            return (T) val;
        }

        public static T FindOrDefault<T>(this SolmeTix.Utils.IContextStorage storage, object key, T defaultValue)
        {
            object val;
            if (storage.TryGetValue(key, out val))
            {
                return (T)val;
            }
            return defaultValue;
        }

        public static T FindOrDefault<T>(this SolmeTix.Utils.IContextStorage storage, object key) where T : class
        {
            return FindOrDefault<T>(storage, key, null);
        }
    }
}

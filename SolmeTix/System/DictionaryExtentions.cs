/*
 * Extension helpers for IDictionary that look up, lazily add, default and remove entries. A
 * ConcurrentDictionary is detected at run time and sent to its own GetOrAdd and TryRemove. Any
 * other dictionary gets a plain lookup followed by a separate Add or Remove.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DictionaryExtentions
    {
        /// <summary>
        /// The factory runs only when the key is absent. On a ConcurrentDictionary, GetOrAdd may
        /// still call it more than once under contention, and only one of the results is stored.
        /// </summary>
        public static VALUE FindOrAdd<KEY, VALUE>(this IDictionary<KEY, VALUE> dictionary,
            KEY key, Func<VALUE> factory)
        {
            var concurrentDictionary = dictionary as ConcurrentDictionary<KEY,VALUE>;
            if(concurrentDictionary != null)
            {
                return concurrentDictionary.GetOrAdd(key, x=> factory());
            }
            // For other dictionaries the code looks up first and calls the factory and Add only on
            // a miss.
            VALUE val;
            if (!dictionary.TryGetValue(key, out val))
            {
                val = factory();
                dictionary.Add(key, val);
            }

            return val;
        }

        public static VALUE FindOrDefault<KEY, VALUE>(this IDictionary<KEY, VALUE> dictionary, KEY key)
        {
            return FindOrDefault(dictionary, key, default(VALUE));
        }
        public static VALUE FindOrDefault<KEY, VALUE>(this IDictionary<KEY, VALUE> dictionary, KEY key, VALUE defaultValue)
        {
            VALUE val;
            if(dictionary.TryGetValue(key, out val))
                return val;
            return defaultValue;
        }

        /// <summary>
        /// The fallback delegate is called only on a miss, so a costly default is built only when
        /// it is needed.
        /// </summary>
        public static VALUE FindOrDefault<KEY, VALUE>(this IDictionary<KEY, VALUE> dictionary, KEY key, Func<VALUE> getDefaultValue)
        {
            VALUE val;
            if (dictionary.TryGetValue(key, out val))
                return val;
            return getDefaultValue();
        }

        /// <summary>
        /// Returns true only when an entry was removed; the removed value is discarded.
        /// </summary>
        public static bool TryRemove<KEY, VALUE>(this IDictionary<KEY, VALUE> dictionary, KEY key)
        {
            var concurrentDictionary = dictionary as ConcurrentDictionary<KEY, VALUE>;
            if (concurrentDictionary != null)
            {
                VALUE val;
                return concurrentDictionary.TryRemove(key, out val);
            }
            if (dictionary.ContainsKey(key))
            {
                dictionary.Remove(key);
                return true;
            }
            return false;
        }

    }
}

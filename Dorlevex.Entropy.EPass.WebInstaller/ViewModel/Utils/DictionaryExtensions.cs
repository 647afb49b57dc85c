/*
 * Adds an entry when the key is missing and overwrites its value when it is present, all in one
 * extension call.
 */
using System.Collections.Generic;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Utils
{
    public static class DictionaryExtensions
    {
        public static void SetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, value);
            else
                dictionary[key] = value;
        }
    }
}

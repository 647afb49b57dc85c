/*
 * String settings indexed by key, with Clear and events for a changed parameter and for a reset.
 */
using System;

namespace SolmeTix.Settings
{
    public interface ISettings
    {
        string this[string key] { get; set; }
        void Clear();
        event Action<string> ParameterChanged;
        event Action Reset;
    }
}

/*
 * String settings held in an in-memory dictionary. Writing a key raises ParameterChanged, and
 * Clear raises Reset. [InheritedExport] exports concrete subclasses through MEF as ISettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel.Composition;

using SolmeTix;

namespace SolmeTix.Settings
{
    [InheritedExport(typeof(ISettings))]
    public abstract class InMemorySettings :
        ISettings
    {
        readonly Dictionary<string, string> _settings = new Dictionary<string, string>();

        public event Action<string> ParameterChanged;
        public event Action Reset;

        public string this[string key]
        {
            get
            {
                return _settings.FindOrDefault(key);
            }
            set
            {
                // Adds or overwrites the entry. ParameterChanged fires on every write, even when
                // the stored value is unchanged.
                _settings[key] = value;
                OnParameterChanged(key);
            }
        }

        public void Clear()
        {
            _settings.Keys.ToArray();
            _settings.Clear();
            OnReset();
        }

        protected virtual void OnParameterChanged(string parameterName)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = ParameterChanged;
            if (handler != null) handler(parameterName);
        }
        protected virtual void OnReset()
        {
            var handler = Reset;
            if (handler != null) handler();
        }
    }
}

/*
 * Static front for the ISettings service. Every member resolves the instance from the container on
 * each call, so values and event subscriptions go to whichever instance is registered at that
 * moment.
 */
using System;

namespace SolmeTix.Settings
{
    public static class UserSettings
    {
        private static ISettings Instance
        {
            get { return Type<ISettings>.GetInstance(); }
        }

        public static string GetParameterValue(string parameterName)
        {
            return Instance[parameterName];
        }

        public static string SetParameterValue(string parameterName, string parameterValue)
        {
            // Returns the value just assigned, not a value read back from the settings.
            return Instance[parameterName] = parameterValue;
        }

        public static void ClearAllParameters()
        {
            Instance.Clear();
        }

        public static event Action Reset
        {
            add { Instance.Reset += value; }
            remove { Instance.Reset -= value; }
        }

        public static event Action<string> ParameterChanged
        {
            add { Instance.ParameterChanged += value; }
            remove { Instance.ParameterChanged -= value; }
        }
    }
}

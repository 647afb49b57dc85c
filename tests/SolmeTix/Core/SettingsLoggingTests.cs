using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using SolmeTix.Logging;
using SolmeTix.Settings;
using Xunit;

namespace Tests.SolmeTix.Core
{
    /// <summary>
    /// The application's settings: the one ISettings part of the test container.
    /// </summary>
    public class CoreRegistrySettings : RegistrySettings
    {
        public CoreRegistrySettings() : base("Tests.SolmeTix.Core") { }
    }

    [PartNotDiscoverable]
    public class CoreMemorySettings : InMemorySettings { }

    [Collection(SolmeTixCollection.Name)]
    public class SettingsLoggingTests
    {
        [Fact]
        public void UserSettingsPersistInTheRegistry()
        {
            var changed = new List<string>();
            var resets = 0;
            Action<string> onChanged = changed.Add;
            Action onReset = () => resets++;
            UserSettings.ParameterChanged += onChanged;
            UserSettings.Reset += onReset;
            try
            {
                UserSettings.SetParameterValue("k1", "v1");
                Assert.Equal("v1", new CoreRegistrySettings()["k1"]);
                UserSettings.ClearAllParameters();
                Assert.Null(new CoreRegistrySettings()["k1"]);
                Assert.Null(UserSettings.GetParameterValue("k1"));
                UserSettings.SetParameterValue("absent", null);
                Assert.Equal(new[] { "k1", "absent" }, changed);
                Assert.Equal(1, resets);
            }
            finally
            {
                UserSettings.ParameterChanged -= onChanged;
                UserSettings.Reset -= onReset;
            }
        }

        [Fact]
        public void InMemorySettingsKeepValuesUntilCleared()
        {
            var settings = new CoreMemorySettings();
            string changed = null;
            settings.ParameterChanged += k => changed = k;
            settings["k"] = "v";
            Assert.Equal("v", settings["k"]);
            Assert.Equal("k", changed);
            settings.Clear();
            Assert.Null(settings["k"]);
        }

        [Fact]
        public void LoggersWriteCategoryPriorityAndMessage()
        {
            Assert.IsType<EmptyLogger>(Type<ILogger>.GetInstance());
            var text = new StringWriter();
            new TextLogger(text).Log("msg", Category.Warn, Priority.High);
            Assert.Contains("WARN: msg", text.ToString());
            Assert.Contains("High", text.ToString());
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                new TraceLogger().Log("boom", Category.Exception, Priority.High);
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("boom", trace.ToString());
            Assert.Throws<ArgumentNullException>(() => new TextLogger(null));
        }
    }
}

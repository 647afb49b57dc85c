using System;
using System.ComponentModel.Composition;
using System.Linq;
using global::SolmeTix.Entities;
using global::SolmeTix.Settings;
using Xunit;

namespace Tests.SolmeTix.Entities
{
    /// <summary>
    /// The application's persistable settings. Not exported as ISettings, so other areas keep theirs.
    /// </summary>
    [PartNotDiscoverable]
    public class PersistedSettings : BasePersistableSettings
    {
        public static readonly Guid User = Guid.NewGuid();
        protected override Guid UserId { get { return User; } }
    }

    [Collection(SolmeTixCollection.Name)]
    public class SettingsTests
    {
        [Fact]
        public void ParametersAreStoredChangedAndRemoved()
        {
            var s = new PersistedSettings();
            s["a"] = "1";
            s["b"] = "2";
            var t = new PersistedSettings();
            Assert.Equal("1", t["a"]);
            Assert.Equal("2", t["b"]);
            t["a"] = "3";
            t["b"] = null;
            var u = new PersistedSettings();
            Assert.Equal("3", u["a"]);
            Assert.Null(u["b"]);
        }
    }
}

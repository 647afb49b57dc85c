using System;
using System.Collections.Generic;
using SolmeTix.Modularity;
using Xunit;

namespace Tests
{
    [Collection(SolmeTixCollection.Name)]
    public class BootstrapTests
    {
        [Fact]
        public void RunInitialisesDependencyFirstAndResolvesModuleLoader()
        {
            Assert.Equal(new[] { "B", "A" }, TestModules.Initialised);
            Assert.NotNull(Type<IModuleLoader>.GetInstance());
        }
    }

    /// <summary>
    /// Modules the bootstrap finds in the test assembly; each records its initialisation.
    /// </summary>
    public static class TestModules
    {
        public static readonly List<string> Initialised = new List<string>();
    }

    [Module("A"), ModuleDependency("B")]
    public class ModuleA : IModule
    {
        public void Initialize() { TestModules.Initialised.Add("A"); }
    }

    [Module("B")]
    public class ModuleB : IModule
    {
        public void Initialize() { TestModules.Initialised.Add("B"); }
    }
}

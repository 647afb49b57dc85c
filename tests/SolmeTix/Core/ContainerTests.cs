using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using SolmeTix;
using SolmeTix.Modularity;
using Xunit;

namespace Tests.SolmeTix.Core
{
    /// <summary>
    /// The application's bootstrapper; the shared fixture runs it.
    /// </summary>
    public class CoreBootstrapper : CommonBootstrapper
    {
        public static CoreBootstrapper Composed;
        public CoreBootstrapper(string appPath) : base(appPath) { }

        [Import]
        public IModuleLoader Loader { get; set; }

        protected override void ConfigureServiceContainer(IServiceContainer container)
        {
            container.RegisterInstance<ICoreGreeting>(new CoreGreeting { Text = "boot" });
        }

        protected override void ComposeParts(CompositionBatch batch) { Composed = this; }
    }

    public interface ICoreGreeting { string Text { get; } }
    public class CoreGreeting : ICoreGreeting { public string Text { get; set; } }
    public interface ICorePlugin { }
    [Export(typeof(ICorePlugin))] public class CorePlugin1 : ICorePlugin { }
    [Export(typeof(ICorePlugin))] public class CorePlugin2 : ICorePlugin { }

    [Collection(SolmeTixCollection.Name)]
    public class ContainerTests
    {
        private readonly SolmeTixFixture _fixture;
        public ContainerTests(SolmeTixFixture fixture) { _fixture = fixture; }

        [Fact]
        public void RunCallsTheOverridesAndComposesTheBootstrapper()
        {
            Assert.Equal("boot", Type<ICoreGreeting>.GetInstance().Text);
            Assert.NotNull(CoreBootstrapper.Composed.Loader);
        }

        [Fact]
        public void DefaultConstructorReadsTheAppDomainBaseFolder()
        {
            // Another domain has its own statics, so the process's container stays as it is.
            var domain = AppDomain.CreateDomain("core", null, new AppDomainSetup { ApplicationBase = _fixture.Folder });
            try
            {
                domain.DoCallBack(DefaultCtor.Construct);
                Assert.Contains(System.IO.Path.Combine(_fixture.Folder, "SolmeTix.dll"), (string[])domain.GetData("files"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void RegisteredServicesResolve()
        {
            var parent = Type<IServiceContainer>.GetInstance();
            var child = parent.CreateChildContainer();
            child.RegisterType<ICoreGreeting, CoreGreeting>(true);
            Assert.Same(child.GetInstance<ICoreGreeting>(), child.GetInstance<ICoreGreeting>());
            child.RegisterType<ICoreGreeting, CoreGreeting>(false);
            Assert.NotSame(child.GetInstance<ICoreGreeting>(), child.GetInstance<ICoreGreeting>());
            child.RegisterFactory<ICoreGreeting>(() => new CoreGreeting { Text = "factory" });
            Assert.Equal("factory", child.GetInstance<ICoreGreeting>().Text);
            child.RegisterFactory(typeof(ICoreGreeting), c => new CoreGreeting(), null, true);
            Assert.Same(child.GetInstance<ICoreGreeting>(), child.GetInstance<ICoreGreeting>());
            child.RegisterInstance<ICoreGreeting>(new CoreGreeting { Text = "instance" });
            Assert.Equal("instance", child.GetInstance<ICoreGreeting>().Text);
            Assert.Same(parent, child.Parent);
            Assert.Equal("boot", parent.CreateChildContainer().GetInstance<ICoreGreeting>().Text);
            Assert.Equal(2, Type<ICorePlugin>.GetAllInstances().Count());
            ICoreGreeting greeting;
            Assert.True(ServiceLocator.Current.TryGetInstance(out greeting));
            ICorePlugin plugin;
            Assert.False(ServiceLocator.Current.TryGetInstance(out plugin));
        }

        [Fact]
        public void KeyedTypeIsFoundByItsKeyOnly()
        {
            var child = Type<IServiceContainer>.GetInstance().CreateChildContainer();
            child.RegisterType<ICoreGreeting, CoreGreeting>("k", false);
            Assert.NotNull(child.GetInstance<ICoreGreeting>("k"));
            Assert.Equal("boot", child.GetInstance<ICoreGreeting>().Text);
        }

        [Fact]
        public void RegisteredDelegateInstanceResolves()
        {
            var child = Type<IServiceContainer>.GetInstance().CreateChildContainer();
            child.RegisterInstance<Func<int>>(() => 7);
            Assert.Equal(7, child.GetInstance<Func<int>>()());
            Assert.Equal(7, ((Func<int>)child.GetAllInstances(typeof(Func<int>)).Single())());
        }
    }

    public static class DefaultCtor
    {
        public static void Construct()
        {
            new CommonBootstrapper();
            var container = (CompositionContainer)ServiceLocator.Current;
            var catalog = (AggregateCatalog)((CatalogExportProvider)container.Providers[0]).Catalog;
            AppDomain.CurrentDomain.SetData("files", catalog.Catalogs.OfType<DirectoryCatalog>().Single().LoadedFiles.ToArray());
        }
    }
}

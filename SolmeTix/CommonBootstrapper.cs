/*
 * Boots composition for the application. The constructor builds a MEF-based ServiceContainer from
 * a directory catalog of appPath plus the entry assembly, and points ServiceLocator at it. Run
 * then registers default services and lets a subclass add or replace its own. Next it loads
 * startup modules through the exported IModuleLoader. Last it composes this bootstrapper and any
 * parts a subclass adds. Modules therefore load after the defaults are registered and before those
 * parts are composed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Reflection;
using SolmeTix.Container;
using SolmeTix.Entities;
using SolmeTix.Logging;
using SolmeTix.Modularity;
using SolmeTix.Proxy;
using SolmeTix.Utils;
using SolmeTix.Validation;

#endregion

namespace SolmeTix {
	public class CommonBootstrapper {
		private static readonly object _sync = new object();
		private readonly CompositionContainer _compositionContainer;

		private readonly IServiceContainer _serviceContainer;

		public CommonBootstrapper(string appPath) {
			#region Configuring ServiceLocator

			// The lazy provider is installed before it is first called, so code that reaches
			// ServiceLocator while the container is being built already finds a provider.
			// Afterwards the provider is replaced by one that returns the finished container
			// directly.
			Func<ServiceContainer> provider = BuildProvider(appPath);
			ServiceLocator.SetProvider(provider);

			ServiceContainer container = provider();
			ServiceLocator.SetProvider(() => container);
			_compositionContainer = container;
			_serviceContainer = container;

			#endregion
		}

		private static Func<ServiceContainer> BuildProvider(string appPath) {
			Console.WriteLine("Container starts initialization from directory {0}".FormatWith(appPath));

			ServiceContainer container = null;
			// The captured container is checked again inside the lock, so threads racing on the
			// first call end up sharing one instance.
			return () => {
				if (container != null) {
					return container;
				}
				lock (_sync) {
					if (container != null) {
						return container;
					}
					var catalogFilter = appPath;

					var catalogs = new List<ComposablePartCatalog>();
					catalogs.Add(new DirectoryCatalog(catalogFilter));
					Assembly entryAssembly = Assembly.GetEntryAssembly();
					if (entryAssembly != null) {
						catalogs.Add(new AssemblyCatalog(entryAssembly));
					}

					container = new ServiceContainer(new AggregateCatalog(catalogs));
					return container;
				}
			};
		}

		/// <summary>
		/// Defaults to the app domain's base directory with a trailing backslash appended.
		/// </summary>
		public CommonBootstrapper() : this("{0}\\".FormatWith(AppDomain.CurrentDomain.BaseDirectory)) {}


		public virtual void Run() {
			ConfigureServiceContainer();
			InitializeModules();
			ComposeParts();
		}

		private void ComposeParts() {
			var batch = new CompositionBatch();

			// The bootstrapper itself becomes a part, so imports declared on it or on a subclass
			// are filled.
			batch.AddPart(this);
			ComposeParts(batch);

			_compositionContainer.Compose(batch);
		}

		private void ConfigureServiceContainer() {
			IServiceContainer container = _serviceContainer;
			container.RegisterInstance<IRuleSetProvider>(new SkipValidationRuleSetProvider());
			container.RegisterInstance<IContextStorageProvider>(new OnePerThreadContextStorageProvider());
			container.RegisterInstance<ILogger>(new EmptyLogger());
			container.RegisterInstance<ITypeProvider>(new ProxyTypeProvider());
			container.RegisterType<IUnitOfWork, DefaultUnitOfWork>();
			ConfigureServiceContainer(container);
		}

		protected virtual void ComposeParts(CompositionBatch batch) {}

		protected virtual void ConfigureServiceContainer(IServiceContainer container) {}

		private void InitializeModules() {
			// MEF's GetExportedValue throws unless exactly one IModuleLoader export exists.
			IModuleLoader moduleLoader = _compositionContainer.GetExportedValue<IModuleLoader>();
			moduleLoader.LoadStartupModules();
		}
	}
}

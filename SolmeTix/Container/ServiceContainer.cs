/*
 * Hosts MEF composition for the application. A root container serves parts from the given catalog
 * plus types, factories and instances registered at runtime into its own ServiceContainerCatalog.
 * A child container keeps its own registrations and falls back to its parent as an export
 * provider. Every container exports itself under the container, provider, IServiceContainer and
 * IServiceLocator contracts. All register methods and GetInstance share one rule: a null or empty
 * key means the contract name comes from the service type, otherwise the key is the contract name.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;

namespace SolmeTix.Container
{
	public class ServiceContainer : CompositionContainer, IServiceContainer
	{
		private ServiceContainer _parent;

		public ServiceContainer(ComposablePartCatalog catalog)
			: base(new ServiceContainerCatalog(), GetDefaultExportProviders(catalog))
		{
			if(Providers.Count > 0)
			{
				// The catalog provider's SourceProvider points back at this container, so imports
				// of catalog parts resolve against the whole container, runtime registrations
				// included, and not only against the catalog.
				var provider = Providers[0] as CatalogExportProvider;

				if(provider != null)
				{
					provider.SourceProvider = this;
				}
			}

			_parent = null;

			this.ComposeParts();
		}

		/// <summary>
		/// Passing the parent as export provider makes lookups that miss here continue in the
		/// parent, while registrations made on the child stay invisible to the parent.
		/// </summary>
		public ServiceContainer(ServiceContainer parent)
			:base(new ServiceContainerCatalog(), parent)
		{
			_parent = parent;

			this.ComposeParts();
		}

		private void ComposeParts()
		{
			var batch = new CompositionBatch();

			batch.AddExportedValue<CompositionContainer>(this);

			batch.AddExportedValue<ExportProvider>(this);

			batch.AddExportedValue<IServiceContainer>(this);

			batch.AddExportedValue<IServiceLocator>(this);

			// In a root container Providers[0] is the catalog provider, and in a child it is the
			// parent container; either is exported under the SystemContainer name. A root built
			// with a null catalog has no providers and skips this.
			if (Providers.Count > 0)
				batch.AddExportedValue<ExportProvider>("SystemContainer", Providers[0]);

			this.Compose(batch);
		}

		private ServiceContainerCatalog ServiceCatalog
		{
			get { return Catalog as ServiceContainerCatalog; }
		}

		private static ExportProvider[] GetDefaultExportProviders(ComposablePartCatalog catalog)
		{
			if(catalog == null)
			{
				return new ExportProvider[0];
			}

			return new ExportProvider[] { new CatalogExportProvider(catalog) };
		}

		#region IServiceContainer

		/// <summary>
		/// A non-empty key replaces the type's contract name, as for factories and instances.
		/// </summary>
		public void RegisterType(Type serviceType, Type implType, string key, bool isSingletone)
		{
			// Example: key "main" gives contract "main", while "" or null gives the type's
			// contract name. GetAllInstances never uses a key, so it finds only unkeyed
			// registrations.
			if(String.IsNullOrEmpty(key))
				key = null;

			var contractName = key ?? AttributedModelServices.GetContractName(serviceType);

			// The export attribute binds the contract to the service type; Shared makes MEF reuse
			// one instance and NonShared creates one per resolution.
			implType = new AttributedType
			(
				implType,
				new ExportAttribute(contractName, serviceType),
				new PartCreationPolicyAttribute(isSingletone ? CreationPolicy.Shared : CreationPolicy.NonShared)
			);

			var partDefinition = AttributedModelServices.CreatePartDefinition(implType, null);

			ServiceCatalog.AddPart(contractName, serviceType, partDefinition);
		}

		public void RegisterFactory(Type serviceType, Func<IServiceContainer, object> factory, string key, bool isSingletone)
		{
			if(String.IsNullOrEmpty(key))
				key = null;

			var contractName = key ?? AttributedModelServices.GetContractName(serviceType);

			// For singletons the Lazy runs the factory once, on first resolution, always passing
			// this registering container; otherwise the factory runs on every resolution.
			var shared = isSingletone ? new Lazy<object>(() => factory(this)) : null;

			ServiceCatalog.AddPart
			(
				contractName,
				serviceType,
				new ExportComposablePartDefinition(contractName, serviceType, () => shared != null ? shared.Value : factory(this))
			);
		}

		public void RegisterInstance(Type serviceType, object instance, string key)
		{
			if(String.IsNullOrEmpty(key))
				key = null;

			var contractName = key ?? AttributedModelServices.GetContractName(serviceType);

			ServiceCatalog.AddPart
			(
				contractName,
				serviceType,
				new ExportComposablePartDefinition(contractName, serviceType, () => instance)
			);
		}

		public IServiceContainer CreateChildContainer()
		{
			return new ServiceContainer(this);
		}

		public IServiceContainer Parent
		{
			get { return _parent; }
		}


		public object GetInstance(Type serviceType, string key)
		{
			if (String.IsNullOrEmpty(key))
				key = null;

			var contractName = key ?? AttributedModelServices.GetContractName(serviceType);

			// ZeroOrOne lets a missing service yield no export, so null is returned;
			// CreationPolicy.Any matches both shared and non-shared parts.
			var export = GetExports(new ContractBasedImportDefinition
													(
														contractName, 
														AttributedModelServices.GetTypeIdentity(serviceType), 
														_emptyMetadata, 
														ImportCardinality.ZeroOrOne, 
														false, 
														true,
														CreationPolicy.Any
													)).FirstOrDefault();

			if(export == null)
			{
				return null;
			}

			// Delegate services exported by MEF come as ExportedDelegate and must be turned into the
			// requested delegate type; a registered delegate instance is returned as it is.
			var value = export.Value;
			if(value is ExportedDelegate)
			{
				return ((ExportedDelegate)value).CreateDelegate(serviceType);
			}

			return value;
		}

		public System.Collections.Generic.IEnumerable<object> GetAllInstances(Type serviceType)
		{
			var contractName = AttributedModelServices.GetContractName(serviceType);

			var exports = GetExports(new ContractBasedImportDefinition
													(
														contractName,
														AttributedModelServices.GetTypeIdentity(serviceType),
														_emptyMetadata,
														ImportCardinality.ZeroOrMore,
														false,
														true,
														CreationPolicy.Any
													));

			if (serviceType.Is(typeof(Delegate)))
			{
				return exports.Select((export) => export.Value is ExportedDelegate ? ((ExportedDelegate)export.Value).CreateDelegate(serviceType) : export.Value);
			}

			// Values are read only as the sequence is enumerated, so factories and non-shared
			// parts run then, not during this call.
			return exports.Select((export) => export.Value);
		}

		#endregion

		#region Fields

		private static readonly global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, System.Type>> _emptyMetadata = System.Linq.Enumerable.Empty<System.Collections.Generic.KeyValuePair<string, System.Type>>();

		#endregion
	}
}

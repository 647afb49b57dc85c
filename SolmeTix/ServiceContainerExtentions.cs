/*
 * Fluent overloads over IServiceContainer registration. Each one either fills in defaults (a null
 * key, a singleton flag of false) or takes the types from its generic parameters. It then calls
 * the container's full RegisterType, RegisterInstance or RegisterFactory and returns the container
 * so calls can be chained. In the generic overloads the constraint IMPL : SERVICE makes the
 * compiler reject an implementation that does not derive from the service. The Type-based
 * overloads have no such check here.
 */
using System;
using System.ComponentModel;
using SolmeTix.Utils;

namespace SolmeTix
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ServiceContainerExtentions
	{
		public static IServiceContainer RegisterType(this IServiceContainer container, Type serviceType, Type implType)
		{
			Guard.Null(() => container);
			container.RegisterType(serviceType, implType, null, false);
			return container;
		}

		public static IServiceContainer RegisterType(this IServiceContainer container, Type serviceType, Type implType, bool isSingletone)
		{
			Guard.Null(() => container);
			container.RegisterType(serviceType, implType, null, isSingletone);
			return container;
		}

		public static IServiceContainer RegisterType<SERVICE, IMPL>(this IServiceContainer container)
			where IMPL: SERVICE
		{
			// null cannot convert to bool, so this binds to the string key overload, which
			// registers with a null key and no singleton.
			return container.RegisterType<SERVICE, IMPL>(null);
		}
		public static IServiceContainer RegisterType<SERVICE, IMPL>(this IServiceContainer container, bool isSingletone)
			where IMPL: SERVICE
		{
			Guard.Null(() => container);
			container.RegisterType(typeof(SERVICE), typeof(IMPL), null, isSingletone);
			return container;
		}
		public static IServiceContainer RegisterType<SERVICE, IMPL>(this IServiceContainer container, string key, bool isSingletone)
			where IMPL : SERVICE
		{
			Guard.Null(() => container);
			container.RegisterType(typeof(SERVICE), typeof(IMPL), key, isSingletone);
			return container;
		}

		public static IServiceContainer RegisterType<SERVICE, IMPL>(this IServiceContainer container, string key)
			where IMPL : SERVICE
		{
			Guard.Null(() => container);
			container.RegisterType(typeof(SERVICE), typeof(IMPL), key, false);
			return container;
		}


		public static IServiceContainer RegisterInstance<SERVICE>(this IServiceContainer container, SERVICE service)
		{
			Guard.Null(() => container);
			// Registered under typeof(SERVICE), the static type argument, not the runtime type.
			// For example, RegisterInstance<IFoo>(foo) registers under IFoo even when foo is a
			// more derived class.
			container.RegisterInstance(typeof(SERVICE), service, null);
			return container;
		}

		public static IServiceContainer RegisterInstance<SERVICE>(this IServiceContainer container, SERVICE service, string key)
		{
			Guard.Null(() => container);
			container.RegisterInstance(typeof(SERVICE), service, key);
			return container;
		}

		public static IServiceContainer RegisterFactory<SERVICE>(this IServiceContainer container, Func<SERVICE> factory)
		{
			Guard.Null(() => container);
			Guard.Null(() => factory);
			// The typed factory is wrapped in a lambda that ignores the container's argument, and
			// it is registered as non-singleton.
			container.RegisterFactory(typeof(SERVICE), (x) => factory(), null, false);
			return container;
		}

		public static IServiceContainer RegisterFactory<SERVICE>(this IServiceContainer container, Func<SERVICE> factory, string contractName)
		{
			Guard.Null(() => container);
			Guard.Null(() => factory);
			// The contract name is passed as the registration key.
			container.RegisterFactory(typeof(SERVICE), (x) => factory(), contractName, false);
			return container;
		}
	}
}

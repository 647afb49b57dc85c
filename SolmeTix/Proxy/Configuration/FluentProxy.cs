/*
 * Provides the fluent API for configuring proxies of a type T. When FluentProxy<T> is applied, it
 * gives its subclass a builder. Each convention added through that builder is registered with the
 * convention service at the FluentProxy's priority. Such a convention runs only for configurations
 * that generate T and, if a context was given, that share it. The extension methods read the base
 * type and aspects back from a configuration's ProxyConfigParam, and let builders set the base
 * type or add an aspect.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using SolmeTix.Aspects;
using SolmeTix.Conventions;
using SolmeTix.Metadata;
using SolmeTix.Utils;

#endregion

namespace SolmeTix.Proxy.Configuration {
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class FluentProxyExtentions {
		public static Type BaseType(this ProxyConfiguration config) {
			Guard.Null(() => config);
			Type baseType = config.GetParameter<ProxyConfigParam>().BaseType;
			// An unset base type reads as object, so callers never receive null here.
			if (baseType == null) {
				baseType = typeof(object);
			}
			return baseType;
		}

		public static IEnumerable<Type> Aspects(this ProxyConfiguration config) {
			Guard.Null(() => config);
			return config.GetParameter<ProxyConfigParam>().Aspects;
		}


		public static IProxyTypeBuilder BaseType<T>(this IProxyTypeBuilder builder) {
			Guard.Null(() => builder);
			builder.AddConvention<ProxyConfigParam>(x => x.BaseType = typeof(T));
			return builder;
		}

		public static IProxyTypeBuilder AddAspect(this IProxyTypeBuilder builder, Type aspectType) {
			Guard.Null(() => builder);
			builder.AddConvention<ProxyConfigParam>(x => x.AddAspect(aspectType));
			return builder;
		}

	}

	public abstract class FluentProxy<T> : IFluentConfiguration {
		private readonly string _context;
		private readonly int _priority;

		protected abstract void Apply(IProxyTypeBuilder proxyType);

		public FluentProxy() : this(null) {}

		/// <summary>
		/// Priority defaults to 100, and the parameterless form passes a null context, which
		/// matches every generation context.
		/// </summary>
		public FluentProxy(string context) : this(context, 100) {}

		public FluentProxy(string context, int priority) {
			_context = context;
			_priority = priority;
		}

		#region IFluentConfiguration Members

		void IFluentConfiguration.Apply(IConventionService service) {
			Apply(new ProxyTypeBuilder(_context, _priority, service));
		}

		#endregion

		private class ProxyTypeBuilder : IProxyTypeBuilder {
			private readonly string _context;
			private readonly int _priority;
			private readonly IConventionService service;

			public ProxyTypeBuilder(string context, int priority, IConventionService service) {
				this._context = context;
				this._priority = priority;
				this.service = service;
			}

			private bool IsValidFor(ProxyConfiguration config) {
				if (typeof(T) != config.GeneratedType) {
					return false;
				}
				// With a null context any GenerationContext passes; otherwise the two strings must
				// be equal.
				return _context == null || _context == config.GenerationContext;
			}

			void IProxyTypeBuilder.AddConvention<EXT>(Action<EXT> convention) {
				Guard.Null(() => convention);
				// The filter runs each time the convention is applied, not at registration, so a
				// single registration serves every configuration and ignores those for other
				// types.
				service.RegisterConvention<EXT>(x => {
					if (IsValidFor(x.Owner)) {
						convention(x);
					}
				}, _priority);
			}
		}
	}
}

using System.Reflection;
using SolmeTix.Aspects;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Conventions;
using SolmeTix.Utils;
using SolmeTix.Proxy;

namespace SolmeTix.Proxy.Configuration.Conventions
{
	/// <summary>
	/// Applys aspects fo idicare chanages of object's properties.
	/// </summary>
	public class NotifyPropertyChangesAspectConvention : Convention<ProxyConfigParam>
	{
		/// <summary>
		/// Applies the NotifyPropertyChangesAspect to entity types.
		/// </summary>
		/// <param name="config">The ProxyConfiguration to configure.</param>
		public override void Apply(ProxyConfigParam config)
		{
			// Only types marked directly with EntityAttribute get change notification; inherited
			// marks are not considered.
			var type = config.Owner.GeneratedType;

			if (type.GetCustomAttributes(typeof(EntityAttribute), false).Length == 0)
				return;

			// Registers the open generic aspect; the type argument is left open here.
			config.AddAspect(typeof(NotifyPropertyChangesAspect<>));
		}
	}
}

using SolmeTix.Conventions;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
	/// <summary>
	/// This is the base for all IPersistentModel configuration classes.
	/// </summary>
	/// <remarks>
	/// To configure mapping for type IPersistentModel you need derive from FluentPersistentModel and implement the abstract method Map.
	/// </remarks>
	public abstract class FluentPersistentModel : IFluentConfiguration
	{		
		protected abstract void Map( FluentPersistentModelMapper pm);

		protected virtual int Priority
		{
			get { return 100; }
		}

		/// <summary>
		/// Explicitly implemented, so derived classes configure only through Map. A new mapper is
		/// created per Apply, carrying Priority, which defaults to 100.
		/// </summary>
		void IFluentConfiguration.Apply( IConventionService service )
		{
			Map(new FluentPersistentModelMapper(Priority, service));
		}
	}
}

/*
 * Base class for fluent data store configuration. Apply builds a FluentDataStoreMapper from the
 * subclass's store name and Priority (100 unless overridden) and passes it to Map.
 */
using SolmeTix.Conventions;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
	public abstract class FluentDataStore : IFluentConfiguration
	{
		protected abstract string DataStoreName { get; }

		protected abstract void Map( FluentDataStoreMapper dataStore );

		protected virtual int Priority
		{
			get { return 100; }
		}

		void IFluentConfiguration.Apply( IConventionService service )
		{
			Map(new FluentDataStoreMapper(DataStoreName, Priority, service));
		}
	}
}

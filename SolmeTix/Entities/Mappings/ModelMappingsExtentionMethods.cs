using System.ComponentModel;
using SolmeTix.Entities.Conventions;
using SolmeTix.Utils;
namespace SolmeTix.Entities.Mappings
{
	/// <summary>
	/// Extention methods for mappings.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ModelMappingsExtentionMethods
	{
		/// <summary>
		/// Creates a FluentDataStoreMapper for the current mappings.
		/// Allows to configure specific mappings for the given data store.
		/// </summary>
		/// <param name="mappings">Current mappings.</param>
		/// <param name="dataStoreName">The name of the data store to map.</param>
		/// <returns>An empty already configured FluentDataStoreMapper.</returns>
		public static FluentDataStoreMapper AddDataStore(this ModelMappings mappings, string dataStoreName)
		{
			// Both arguments are checked for null before the convention is registered.
			Guard.Null(() => mappings);
			Guard.Null(() => dataStoreName);

			// Registers the data store through a convention, then returns a mapper that carries
			// the same name, priority and service.
			mappings.AddConvention<DataStoresPersistentModelParam>(x => x.AddDataStore(dataStoreName));
			return new FluentDataStoreMapper(dataStoreName, mappings.Priority, mappings.Service);
		}

		/// <summary>
		/// Gets a FluentDataStoreMapper for the current mappings.
		/// Allows to configure specific mappings for the given data store.
		/// </summary>
		/// <param name="mappings">Current mappings.</param>
		/// <param name="dataStoreName">The name of the data store to map.</param>
		/// <returns>An empty already configured FluentDataStoreMapper.</returns>
		public static FluentDataStoreMapper GetDataStore(this ModelMappings mappings, string dataStoreName)
		{
			// Unlike AddDataStore, this registers no convention; it only builds a mapper for a
			// data store name.
			Guard.Null(() => mappings);
			Guard.Null(() => dataStoreName);

			return new FluentDataStoreMapper(dataStoreName, mappings.Priority, mappings.Service);
		}
	}
}

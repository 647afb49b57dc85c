/*
 * Holds a data store's name and owning persistent model as metadata. It builds the store through a
 * builder found in its BuilderDataStoreParam parameter.
 */
using System;
using SolmeTix.Actions;
using SolmeTix.Entities;
using SolmeTix.Metadata;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
	public sealed class DataStoreMapping : Metadata<DataStoreMapping>
	{
		#region Constructors
		internal DataStoreMapping(string dataStoreName, PersistentModelConfig pm)
		{
			// Both arguments are checked for null, so later code can rely on the name and model
			// being set.
			Guard.Null(() => dataStoreName);
			Guard.Null(() => pm);

			this.PersistentModel = pm;
			this.DataStoreName = dataStoreName;
		}

		#endregion Constructors

		#region Properties
		public string DataStoreName { get; private set; }

		public PersistentModelConfig PersistentModel { get; private set; }

		#endregion Properties

		#region Methods (1)

		internal IDataStore BuildDataStore()
		{
			var builder = this.GetParameter<BuilderDataStoreParam>().Builder;
			// A mapping without a configured builder cannot produce a store, and this fails with
			// the store's name in the message.
			if (builder == null)
				throw new Exception("DataStore builder is not defined for data store '{0}'".FormatWith(DataStoreName));

			return builder.BuildDataStore(this);
		}

		#endregion Methods
	}
}

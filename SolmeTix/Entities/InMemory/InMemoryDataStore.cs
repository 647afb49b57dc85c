/*
 * Implements IDataStore by forwarding every member to an InMemoryDataStoreImpl. That
 * implementation is built from the mapping on first access, so constructing this wrapper does no
 * store setup.
 */
using System;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities.InMemory
{
	internal class InMemoryDataStore: IDataStore
	{
		private readonly SolmeTix.Utils.LazyProperty<IDataStore> _innerDataStore;

		private IDataStore DataStore
		{
			get
			{
				return _innerDataStore.Value;
			}
		}

		public InMemoryDataStore(DataStoreMapping cfg)
		{
			// The mapping is captured by the factory and only used when Value is first read.
			_innerDataStore = new SolmeTix.Utils.LazyProperty<IDataStore>(
				() => new InMemoryDataStoreImpl(cfg));
		}

		public string Name
		{
			get { return DataStore.Name;}
		}

		public bool Exists
		{
			get { return DataStore.Exists; }
		}

		public void Create()
		{
			DataStore.Create();
		}

		public void Update()
		{
			DataStore.Update();
		}

		public void Clear()
		{
			DataStore.Clear();
		}

		public bool CanPersist(string entityName, Type entityType)
		{
			return DataStore.CanPersist(entityName, entityType);
		}

		public ISession OpenSession()
		{
			return DataStore.OpenSession();
		}

        public DataStoreMapping Mapping
        {
            get { return DataStore.Mapping; }
        }
    }
}

using System;

namespace SolmeTix.Entities
{
	/// <summary>
	/// PersistentModel by default is provided via call of service locator current method. <br/>
	/// However this behavior could be changed with a call of static SetProvider method.
	/// </summary>
	public static class PersistentModel
	{
		/// <summary>
		/// The default provider replaces itself after the first call, so the model is built once
		/// and the same instance is returned afterwards. SetProvider overrides this, including
		/// after the first build.
		/// </summary>
		private static Func<IPersistentModel> provider = DefaultGetPersistentModel;
		static IPersistentModel DefaultGetPersistentModel()
		{
			var pm =  ServiceLocator.Current.GetInstance<IPersistentModelProvider>().BuildPersistentModel();
			provider = () => pm;
			return pm;
		}

		/// <summary>
		/// Gets current persistent model.
		/// </summary>
		public static IPersistentModel Current
		{
			get 
			{
				return provider(); 
			}
		}

		/// <summary>
		/// Sets persistent model provider.
		/// </summary>
		/// <param name="persistentModelProvider"></param>
		public static void SetProvider(Func<IPersistentModel> persistentModelProvider)
		{
			provider = persistentModelProvider;
		}

		/// <summary>
		/// Gets data store by name.
		/// </summary>
		/// <param name="dataStoreName"></param>
		/// <returns></returns>
		public static IDataStore GetDataStore(string dataStoreName)
		{
			return Current.GetDataStore(dataStoreName);
		}

		/// <summary>
		/// Current session which is used by default for new repository and query creation.
		/// </summary>
		public static ICrossDataStoreSession CurrentSession
		{
			get
			{
				return Current.CurrentSession;
			}
			set
			{
				Current.CurrentSession = value;
			}
		}

		/// <summary>
		/// Opens new session.
		/// </summary>
		/// <returns></returns>
		public static ISession OpenSession()
		{
			return Current.OpenSession();
		}
	}
}

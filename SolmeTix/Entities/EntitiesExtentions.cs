/*
 * Clears the data store when it already exists, and creates it when it does not.
 */
using System.ComponentModel;

using SolmeTix.Utils;

namespace SolmeTix.Entities
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class EntitiesExtentions
	{
		public static void ClearOrCreateEmpty(this IDataStore dataStore)
		{
			Guard.Null(() => dataStore);
			if (dataStore.Exists)
			{
				dataStore.Clear();
			}
			else
			{
				dataStore.Create();
			}
		}
	}
}

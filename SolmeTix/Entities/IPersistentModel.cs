/*
 * Session provider over a set of data stores, holding a settable cross-store CurrentSession.
 */
using System.Collections.Generic;

namespace SolmeTix.Entities
{
    public interface IPersistentModel : ISessionProvider
    {
        ICrossDataStoreSession CurrentSession { get; set; }
        IEnumerable<IDataStore> DataStores { get; }
    }
}

/*
 * Disposable session spanning several data stores, with repositories chosen by data store name.
 */
using System;

namespace SolmeTix.Entities
{
    public interface ICrossDataStoreSession : ISession, IDisposable
    {
        IRepository<ENTITY> Repository<ENTITY>(string dataStoreName);
    }
}

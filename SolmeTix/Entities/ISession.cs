/*
 * Disposable session that attaches, detaches and refreshes entities, provides typed repositories,
 * and submits changes.
 */
using System;

namespace SolmeTix.Entities
{
    public interface ISession : IDisposable
    {
        void Attach(object entity);
        void Detach(object entity);
        void Refresh(object entity);

        IRepository<ENTITY> Repository<ENTITY>();
        void SubmitChanges();
    }
}

/*
 * Disposable unit of work whose changes are sent through SubmitChanges.
 */
using System;

namespace SolmeTix.Entities
{
    public interface IUnitOfWork : IDisposable
    {
        void SubmitChanges();
    }
}

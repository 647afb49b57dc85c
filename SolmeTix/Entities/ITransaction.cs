/*
 * Disposable transaction with an explicit Commit.
 */
using System;

namespace SolmeTix.Entities
{
    public interface ITransaction : IDisposable
    {
        void Commit();
    }
}

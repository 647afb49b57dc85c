/*
 * Internal untyped repository that reports its EntityType and offers object-based add, remove,
 * contains and clear.
 */
using System;

namespace SolmeTix.Entities.InMemory
{
    interface IRepository
    {
        Type EntityType { get; }

        bool Add(object entity);
        bool Remove(object entity);
        bool Contains(object entity);
        void Clear();
    }
}

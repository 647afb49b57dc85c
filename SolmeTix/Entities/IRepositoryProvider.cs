/*
 * Hands out typed repositories and reports which entity types it supports.
 */
using System;

namespace SolmeTix.Entities
{
    public interface IRepositoryProvider
    {
        bool IsSupportedEntityType(Type entityType);
        IRepository<ENTITY> GetRepository<ENTITY>();
    }
}

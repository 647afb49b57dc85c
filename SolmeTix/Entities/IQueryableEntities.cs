/*
 * LINQ-queryable, ordered entity set. With takes a member expression and returns the same set
 * type, so calls can chain.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace SolmeTix.Entities
{
    public interface IQueryableEntities<ENTITY> : IOrderedQueryable<ENTITY>
    {
        IQueryableEntities<ENTITY> With(Expression<Func<ENTITY, object>> member);
    }
}

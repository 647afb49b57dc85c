/*
 * Typed entity collection with queryable Items, lookup by an untyped id, bool-returning Add and
 * Remove, and Clear.
 */
namespace SolmeTix.Entities
{
    public interface IRepository<ENTITY>
    {
        IQueryableEntities<ENTITY> Items { get; }

        ENTITY FindById(object id);

        bool Add(ENTITY entity);
        bool Remove(ENTITY entity);
        void Clear();
    }
}

/*
 * Static shortcuts for the repository of ENTITY in the current session. Each member reads Instance
 * again, so every call, and every element of the params overloads, goes to whatever session
 * PersistentModel.CurrentSession returns at that moment.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Entities
{
    public static class Repository<ENTITY>
    {
        public static IRepository<ENTITY> Instance
        {
            get { return PersistentModel.CurrentSession.Repository<ENTITY>(); }
        }

        public static IQueryableEntities<ENTITY> Items
        {
            get { return Repository<ENTITY>.Instance.Items; }
        }

        public static bool Add(ENTITY entity)
        {
            return Repository<ENTITY>.Instance.Add(entity);
        }

        /// <summary>
        /// The result for each item is discarded; use the single-item Add to learn whether an
        /// entity was added.
        /// </summary>
        public static void Add(params ENTITY[] entitities)
        {
            for (int i = 0; i < entitities.Length; i++)
            {
                Repository<ENTITY>.Instance.Add(entitities[i]);
            }
        }

        public static bool Remove(ENTITY entity)
        {
            return Repository<ENTITY>.Instance.Remove(entity);
        }

        public static void Remove(params ENTITY[] entitities)
        {
            for (int i = 0; i < entitities.Length; i++)
            {
                Repository<ENTITY>.Instance.Remove(entitities[i]);
            }
        }

        public static ENTITY FindById(object id)
        {
            return Repository<ENTITY>.Instance.FindById(id);
        }

        public static void Clear()
        {
            Repository<ENTITY>.Instance.Clear();
        }

        public static int Count
        {
            // Counted with LINQ Count() over Items on every read; the count is not cached.
            get { return Repository<ENTITY>.Instance.Items.Count(); }
        }
    }
}

/*
 * Innermost repository action for the in-memory store: it has no inner action and forwards adds
 * and removes to the Session, keyed by typeof(T).
 */
namespace SolmeTix.Entities.InMemory
{
    using System.ComponentModel.Composition;
    using SolmeTix.Conventions;
    using SolmeTix.Entities;
    using SolmeTix.Entities.Mappings;
    using SolmeTix.Metadata;
    using SolmeTix.Utils;
    using SolmeTix.Entities.Conventions;

    class DefaultRepositoryAction<T> : RepositoryAction<T>
    {
        readonly Session _session;
        /// <summary>
        /// Passing null to the base leaves no further action to delegate to.
        /// </summary>
        public DefaultRepositoryAction(Session session) : base(null)
        {
            this._session = session;
        }

        public override bool AddEntity(T entity)
        {
            return _session.AddEntity(typeof(T), entity);
        }

        public override bool RemoveEntity(T entity)
        {
            return _session.RemoveEntity(typeof(T), entity);
        }
    }
}

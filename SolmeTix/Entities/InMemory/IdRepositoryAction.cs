/*
 * Repository action that gives an entity a generated key before adding it, then passes the entity
 * on to the wrapped inner action.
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

    class IdRepositoryAction<T> : RepositoryAction<T>
    {
        readonly IKeyGenerator _keyGenerator;
        readonly IMemberAccessor _keyAccessor;

        public IdRepositoryAction(IMemberAccessor keyAccessor, IKeyGenerator keyGenerator, RepositoryAction<T> innerAction)
            :base(innerAction)
        {
            _keyAccessor = keyAccessor;
            _keyGenerator = keyGenerator;
        }

        public override bool AddEntity(T entity)
        {
            var key = _keyAccessor.GetValue(entity);
            // Only a key the generator treats as default is replaced, so an entity added with an
            // explicit key keeps it; removal is inherited unchanged.
            if (_keyGenerator.IsDefaultKey(key))
            {
                _keyAccessor.SetValue(entity, _keyGenerator.GenerateNewKey());
            }

            return base.AddEntity(entity);
        }

        
    }
}

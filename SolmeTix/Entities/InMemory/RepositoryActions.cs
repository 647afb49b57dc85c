/*
 * Chain of repository actions for the in-memory store. Each RepositoryAction forwards AddEntity
 * and RemoveEntity to its inner action, and the innermost must override them or it throws.
 * SyncHierarchyRepositoriesAction lets the inner action run first. On success it mirrors the add
 * or remove into the repository of T's base entity and into each derived-entity repository the
 * object's runtime type matches. Repositories are fetched from the session lazily, on first use.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;
#endregion

namespace SolmeTix.Entities.InMemory
{
  internal abstract class RepositoryAction<T>
  {
    #region Fields

    protected readonly RepositoryAction<T> innerAction;

    #endregion

    #region Constructor

    public RepositoryAction(RepositoryAction<T> inner)
    {
      innerAction = inner;
    }

    #endregion

    #region Public methods

    public virtual bool AddEntity(T entity)
    {
      if (innerAction != null)
      {
        return innerAction.AddEntity(entity);
      }

      // Reaching this line means no action in the chain handled the call.
      throw new InvalidOperationException();
    }

    public virtual bool RemoveEntity(T entity)
    {
      if (innerAction != null)
      {
        return innerAction.RemoveEntity(entity);
      }

      throw new InvalidOperationException();
    }

    #endregion
  }

  internal class SyncHierarchyRepositoriesAction<T> : RepositoryAction<T>
  {
    /// <summary>
    /// Used when T has no base entity mapping; every operation does nothing and reports false.
    /// </summary>
    private class EmptyRepository : IRepository
    {
      #region IRepository Members

      Type IRepository.EntityType
      {
        get
        {
          return typeof(T);
        }
      }

      public bool Add(object entity)
      {
        return false;
      }

      public bool Remove(object entity)
      {
        return false;
      }

      public bool Contains(object entity)
      {
        return false;
      }

      public void Clear()
      {
      }

      #endregion
    }

    #region Fields

    private LazyProperty<IRepository> _baseRepository;

    private LazyProperty<IEnumerable<IRepository>> _childrenRepositories;

    #endregion

    #region Constructors

    public SyncHierarchyRepositoriesAction(Mappings.DataStoreMapping dataStore, Session session, RepositoryAction<T> innerAction) : base(innerAction)
    {
      Type baseEntityType = null;
      List<Type> childEntityTypes = new List<Type>();

      // Example: with mappings A, B deriving from A, C deriving from B, and T = B, baseEntityType
      // becomes A (only the direct base), and childEntityTypes holds C if Is reports C as a B.
      foreach (var entity in dataStore.Entities())
      {
        if (entity.EntityType == typeof(T))
        {
          baseEntityType = entity.BaseEntity() == null ? null : entity.BaseEntity().EntityType;
        }
        else if (entity.EntityType.Is(typeof(T)))
        {
          childEntityTypes.Add(entity.EntityType);
        }
      }

      if (baseEntityType == null)
      {
        _baseRepository = new LazyProperty<IRepository>(() => new EmptyRepository());
      }
      else
      {
        _baseRepository = new LazyProperty<IRepository>(() => session.GetRepository(baseEntityType));
      }

      // ToArray inside the lazy factory fixes the repository list on first access instead of
      // resolving repositories on every enumeration.
      _childrenRepositories = new LazyProperty<IEnumerable<IRepository>>(() =>
        childEntityTypes.Select(x => session.GetRepository(x)).ToArray());
    }

    #endregion

    #region Overrides

    public override bool AddEntity(T entity)
    {
      // A false result from the inner chain stops the sync, so hierarchy repositories change only
      // after the inner action reports success. Their own Add results are ignored.
      if (!base.AddEntity(entity))
      {
        return false;
      }

      if (_baseRepository.Value != null)
      {
        _baseRepository.Value.Add(entity);
      }

      _childrenRepositories.Value.ForEach(x =>
      {
        // The runtime type is tested, so an entity of a deeper type is added to every child
        // repository whose type it matches, not just the closest one.
        if (entity.GetType().Is(x.EntityType))
        {
          x.Add(entity);
        }
      });

      return true;
    }

    public override bool RemoveEntity(T entity)
    {
      if (!base.RemoveEntity(entity))
      {
        return false;
      }

      if (_baseRepository.Value != null)
      {
        _baseRepository.Value.Remove(entity);
      }

      _childrenRepositories.Value.ForEach(x =>
      {
        if (entity.GetType().Is(x.EntityType))
        {
          x.Remove(entity);
        }
      });

      return true;
    }

    #endregion
  }
}

/*
 * In-memory unit of work. AddEntity and RemoveEntity record pending additions and removals per
 * entity type, and SubmitChanges applies them to the data store's repositories. Transactions can
 * nest: each one snapshots the pending changes on a stack when it begins. Rollback restores that
 * snapshot; commit drops it and submits, which takes effect only when the outermost transaction
 * closes. GetRepository reaches the generic Repository<T> from a runtime Type through a static
 * cache of providers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Entities.InMemory
{
	internal class Session : ISession, ITransactionable
	{
		public Session(InMemoryDataStoreImpl dataStore)
		{
			_dataStore = dataStore;
		}

		public InMemoryDataStoreImpl DataStore
		{
			get { return _dataStore; }
		}

		InMemoryDataStoreImpl _dataStore;
		/// <summary>
		/// Per-session cache of wrapped repositories, one per entity type.
		/// </summary>
		Dictionary<Type, IRepository> _repositories = new Dictionary<Type, IRepository>();
		/// <summary>
		/// For each entity type, Item1 holds entities pending addition and Item2 those pending
		/// removal. Each of AddEntity and RemoveEntity first cancels an opposite entry, so an
		/// entity sits in at most one set.
		/// </summary>
		readonly Dictionary<Type, Pair<HashSet<object>, HashSet<object>>> _changes = new Dictionary<Type, Pair<HashSet<object>, HashSet<object>>>();

		#region ISession Members

		public void Attach(object entity)
		{
			throw new NotSupportedException();
		}

		public void Detach(object entity)
		{
			throw new NotSupportedException();
		}

		public void Refresh(object entity)
		{
			throw new NotSupportedException();
		}


		public IRepository<ENTITY> Repository<ENTITY>()
		{
			return (IRepository<ENTITY>)_repositories.FindOrAdd(typeof(ENTITY), () =>
			{
				var repo = (Repository<ENTITY>)_dataStore.Repositories.FindOrDefault(typeof(ENTITY));
				return new WrappedRepository<ENTITY>(repo, this);
			});
		}


		static HashSet<object> Added(KeyValuePair<Type, Pair<HashSet<object>, HashSet<object>>> item)
		{
			return item.Value.Item1;
		}
		static HashSet<object> Removed(KeyValuePair<Type, Pair<HashSet<object>, HashSet<object>>> item)
		{
			return item.Value.Item2;
		}
		public void SubmitChanges()
		{
			// Inside any transaction this returns with the changes kept; they are applied when the
			// outermost commit calls it at level zero.
			if (_transactionLevel != 0)
			{
				return;
			}
			foreach (var pair in _changes)
			{
				var repo = _dataStore.Repositories[pair.Key];
				foreach (var item in Added(pair))
				{
					repo.Add(item);
				}
				foreach (var item in Removed(pair))
				{
					repo.Remove(item);
				}
			}

			_changes.Clear();
		}

		public bool AddEntity(Type entityType, object entity)
		{
			var repo = _dataStore.Repositories[entityType];
			var changeInfo = _changes.FindOrAdd(entityType, () => new Pair<HashSet<object>, HashSet<object>>(new HashSet<object>(), new HashSet<object>()));
			var added = changeInfo.Item1;
			var removed = changeInfo.Item2;
			// if the entity have been removed repeatedly added
			if (removed.Remove(entity))
			{
				return true;
			}
			// do not add the same entity twice
			if (repo.Contains(entity) || added.Contains(entity))
			{
				return false;
			}
			added.Add(entity);
			return true;
		}

		public bool RemoveEntity(Type entityType, object entity)
		{
			var repo = _dataStore.Repositories[entityType];
			var changeInfo = _changes.FindOrAdd(entityType, () => new Pair<HashSet<object>, HashSet<object>>(new HashSet<object>(), new HashSet<object>()));
			var added = changeInfo.Item1;
			var removed = changeInfo.Item2;
			// Removing an entity that is only pending addition cancels the addition, and the
			// repository is never touched.
			if (added.Remove(entity))
			{
				return true;
			}
			// do not remove already deleted or deleting entity
			if (!repo.Contains(entity) || removed.Contains(entity))
			{
				return false;
			}
			removed.Add(entity);
			return true;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		#region ITransactionable Members

		void ITransactionable.BeginTransaction()
		{
			_transactionLevel++;
			// The sets are copied, so later changes to _changes cannot alter the snapshot.
			_savedChanges.Push(_changes.ToDictionary(x => x.Key, x => new Pair<HashSet<object>, HashSet<object>>(new HashSet<object>(Added(x)), new HashSet<object>(Removed(x)))));
		}

		void ITransactionable.CommitTransaction()
		{
			if (_transactionLevel == 0)
			{
				throw new Exception("Попытка завершить неоткрытую транзакцию");
			}

			_transactionLevel--;
			// Commit keeps the current changes and discards the snapshot. With two levels open,
			// the inner commit leaves level 1 and SubmitChanges returns early; the outer commit
			// reaches 0 and applies everything.
			_savedChanges.Pop();

			SubmitChanges();
		}

		void ITransactionable.RollbackTransaction()
		{
			if (_transactionLevel == 0)
			{
				throw new Exception("Попытка откатить неоткрытую транзакцию");
			}

			_transactionLevel--;

			// Restores the changes pending when this transaction began.
			_changes.Clear();
			// The popped snapshot was already a copy, so its sets are put back directly.
			foreach (var pair in _savedChanges.Pop())
			{
				_changes.Add(pair.Key, pair.Value);
			}
		}

		#endregion

		int _transactionLevel;
		readonly Stack<Dictionary<Type, Pair<HashSet<object>, HashSet<object>>>> _savedChanges = new Stack<Dictionary<Type, Pair<HashSet<object>, HashSet<object>>>>();

		/// <summary>
		/// Static and shared by all sessions. The providers hold no state and take the session as
		/// an argument, so one provider per type serves every session.
		/// </summary>
		static readonly ConcurrentDictionary<Type, IRepositoryProvider> _providers = new ConcurrentDictionary<Type, IRepositoryProvider>();
		public IRepository GetRepository(Type type)
		{
			return _providers.GetOrAdd(type,
				(x) =>
				{
					var providerType = typeof(RepositoryProvider<>).MakeGenericType(x);
					return Activator.CreateInstance(providerType) as IRepositoryProvider;

				}).GetRepository(this);
		}

		interface IRepositoryProvider
		{
			IRepository GetRepository(Session session);
		}

		class RepositoryProvider<T> : IRepositoryProvider
		{
			public IRepository GetRepository(Session session)
			{
				return session.Repository<T>() as IRepository;
			}
		}
	}
}

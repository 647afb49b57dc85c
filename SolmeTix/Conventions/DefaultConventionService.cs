/*
 * Shared MEF service that holds all registered conventions and applies the matching ones to
 * objects. The constructor registers every exported IInternalConvention, then lets each
 * IConventionRegistrator add more through this instance. ApllyTo builds one ConventionList per
 * runtime type from the bag of all conventions. Later registrations go into the bag and into every
 * list already built. Each list stays sorted by priority, then by hash.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using SolmeTix.Utils;

namespace SolmeTix.Conventions
{
	[Export(typeof(IConventionService))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	class DefaultConventionService : IConventionService
	{
		private ConcurrentDictionary<Type, ConventionList> _conventionMap = new ConcurrentDictionary<Type, ConventionList>();
		private ConcurrentBag<IConvention> _conventions = new ConcurrentBag<IConvention>();

		public DefaultConventionService()
		{
			var internalConventions = ServiceLocator.GetAllInstances<IInternalConvention>();
			foreach (var convention in internalConventions)
			{
				RegisterConvention(convention);
			}

			var registrators = ServiceLocator.GetAllInstances<IConventionRegistrator>();
			foreach (var registrator in registrators)
			{
				registrator.RegisterConventions(this);
			}
		}

		public void ApllyTo(object param)
		{
			var paramType = param.GetType();
			// Keyed by the exact runtime type, so each subclass gets its own list, filled from the
			// whole bag.
			var conventionList = _conventionMap.FindOrAdd(paramType, () =>
			{
				var result = new ConventionList(paramType);
				foreach (var convention in _conventions)
				{
					result.AddConvention(convention);
				}

				return result;
			});

			foreach (var convention in conventionList)
			{
				convention.Apply(param);
			}
		}

		public void RegisterConvention<T>(Action<T> convention, int priority)
		{
			RegisterConvention(new DynamicConvention<T>(convention, priority));
		}

		private void RegisterConvention(IConvention convention)
		{
			// The bag feeds lists built later, and the loop updates the lists already built.
			_conventions.Add(convention);
			foreach (var value in _conventionMap.Values)
			{
				value.AddConvention(convention);
			}
		}

		private class ConventionList : IEnumerable<IConvention>
		{
			private readonly static ConventionComparer _comparer = new ConventionComparer();

			public Type ParamType
			{
				get; 
				private set;
			}

			private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
			private List<IConvention> _conventions = new List<IConvention>();

			public ConventionList(Type paramType)
			{
				ParamType = paramType;
			}

			public void AddConvention(IConvention convention)
			{
				if (convention == null)
				{
					return;
				}

				// When a Convention<> argument is found, the convention joins only lists whose
				// type passes ParamType.Is against it; when none is found (null), it joins every
				// list.
				var paramType = convention.GetType().GetGenericArgument(typeof(Convention<>));
				if (paramType != null 
					&& !ParamType.Is(paramType))
				{
					return;
				}

				_lock.EnterWriteLock();
				try
				{
					// A negative result is the complement of the insertion point: for example, -3
					// inserts at index 2 and keeps the order. A non-negative result means an equal
					// entry exists, so nothing is added.
					var indexOf = _conventions.BinarySearch(convention, _comparer);
					if (indexOf < 0)
					{
						_conventions.Insert(~indexOf, convention);
					}
				}
				finally
				{
					_lock.ExitWriteLock();
				}
			}

			public IEnumerator<IConvention> GetEnumerator()
			{
				// A copy is taken under the read lock, so the conventions run without it and may
				// register others.
				IConvention[] conventions;
				_lock.EnterReadLock();
				try
				{
					conventions = _conventions.ToArray();
				}
				finally
				{
					_lock.ExitReadLock();
				}
				return ((IEnumerable<IConvention>)conventions).GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			private class ConventionComparer : IComparer<IConvention>
			{
				public int Compare(IConvention x, IConvention y)
				{
					if (ReferenceEquals(x, y))
					{
						return 0;
					}

					// A convention without IPriorityOrdered counts as 0, and the list runs in
					// ascending priority.
					var xPriority = (x is IPriorityOrdered) ? ((IPriorityOrdered)x).Priority : 0;
					var yPriority = (y is IPriorityOrdered) ? ((IPriorityOrdered)y).Priority : 0;

					var priorityResult = xPriority.CompareTo(yPriority);
					if (priorityResult != 0)
					{
						return priorityResult;
					}

					// Equal priorities are ordered by hash code, and a 0 here makes AddConvention
					// treat the newcomer as already present.
					return x.GetHashCode().CompareTo(y.GetHashCode());
				}
			}
		}
	}
}

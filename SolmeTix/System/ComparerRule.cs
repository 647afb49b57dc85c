/*
 * Base for comparison rules whose Compare gives a nullable result. Priority defaults to 0, and
 * RunsBefore and RunsAfter default to empty. The explicit IDependencyOrdered members expose those
 * types, and this rule's own type, as full names, so a dependency solver matches rules by type
 * name.
 */
using System.Collections.Generic;
using SolmeTix.Utils;

namespace System
{
	public abstract class ComparerRule<T> : IComparerRule, IPriorityOrdered, IDependencyOrdered
	{
		public abstract string Context
		{
			get;
		}

		public abstract int? Compare(T x, T y);

		public virtual int Priority
		{
			get
			{
				return 0;
			}
		}

		public virtual IEnumerable<Type> RunsBefore
		{
			get
			{
				yield break;
			}
		}

		public virtual IEnumerable<Type> RunsAfter
		{
			get
			{
				yield break;
			}
		}

		IEnumerable<string> IDependencyOrdered.RunsBefore
		{
			get
			{
				foreach (var type in RunsBefore)
				{
					yield return type.FullName;
				}
			}
		}

		IEnumerable<string> IDependencyOrdered.RunsAfter
		{
			get
			{
				foreach (var type in RunsAfter)
				{
					yield return type.FullName;
				}
			}
		}

		string IDependencyOrdered.Name
		{
			get
			{
				return GetType().FullName;
			}
		}
	}
}

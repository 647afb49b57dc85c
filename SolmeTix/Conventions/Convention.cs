/*
 * Base for typed conventions, exported through MEF as IInternalConvention. The untyped Apply
 * ignores null or non-T configs and passes the rest to the typed Apply.
 */
using System;
using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Conventions
{
	[InheritedExport(typeof(IInternalConvention))]
	public abstract class Convention<T> : IInternalConvention, IConvention, IPriorityOrdered
	{
		private UniqueKey _key = new UniqueKey();

		public virtual int Priority
		{
			get
			{
				return 0;
			}
		}

		void IConvention.Apply( object config )
		{
			if (config == null)
			{
				return;
			}

			if (!(config is T))
			{
				return;
			}

			Apply( (T)config );
		}

		public abstract void Apply( T config );

		public override bool Equals( object obj )
		{
			return base.Equals( obj );
		}

		public override int GetHashCode()
		{
			// The hash comes from this instance's own key, and the convention list's comparer
			// orders equal-priority conventions by it.
			return _key.GetHashCode();
		}
	}
}

/*
 * Turns a delegate and a chosen priority into a Convention<T>, so RegisterConvention can add
 * lambda conventions; Guard.Null checks the delegate.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Conventions
{
	sealed class DynamicConvention<T> : Convention<T>
	{
		private readonly Action<T> _apply;
		private readonly int _priority;

		public DynamicConvention( Action<T> apply, int priority )
		{
			Guard.Null( () => apply );
			_apply = apply;
			_priority = priority;
		}

		public override int Priority
		{
			get
			{
				return _priority;
			}
		}

		public override void Apply(T config)
		{
			_apply(config);
		}
	}
}

/*
 * Holds a per-thread exception action and lets callers switch it to Skip for a scope. Skip returns
 * a disposable that saves the current value and restores it on its first dispose.
 */
using System;

namespace SolmeTix.Validation
{
	public static class Validator
	{
		/// <summary>
		/// ThreadStatic gives each thread its own value, so a Skip scope opened on one thread does
		/// not affect others.
		/// </summary>
		[ThreadStatic]
		internal static ExceptionAction Action;

		public static IDisposable Skip()
		{
			return new SkipValidation();
		}

		class SkipValidation : IDisposable
		{
			ExceptionAction _action;
			bool _isDisposed;

			public SkipValidation()
			{
				_action = Action;
				Action = ExceptionAction.Skip;
			}

			public void Dispose()
			{
				// Repeated disposal is ignored, so a stale saved value cannot overwrite one set
				// later.
				if (_isDisposed)
				{
					return;
				}
				_isDisposed = true;
				Action = _action;
			}
		}
	}
}

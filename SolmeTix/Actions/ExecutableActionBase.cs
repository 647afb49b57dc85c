/*
 * Keeps an obsolete abstract alias that inherits ExecutableAction with the same type arguments and
 * adds nothing.
 */
#region Using Directives

using System;

#endregion

namespace SolmeTix.Actions {
	[Obsolete("Use ExecutableAction class instead")]
	public abstract class ExecutableActionBase<ARGS, RESULT> : ExecutableAction<ARGS, RESULT> {
		protected ExecutableActionBase() {}
	}
}

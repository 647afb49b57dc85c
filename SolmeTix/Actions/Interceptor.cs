/*
 * Lets a subclass wrap an action's execution. When the tuner is applied, Tune asks CanIntercept
 * and, if it agrees, registers the subclass's Intercept on the action at Priority, which defaults
 * to 0.
 */
#region Using Directives

using System;
using System.ComponentModel;
using SolmeTix.Actions;

#endregion

namespace SolmeTix.Actions {
	public abstract class Interceptor<ACTION,ARGS,RESULT> : ActionTuner<ACTION> where ACTION : IExecutableAction<ARGS,RESULT> {
		protected abstract RESULT Intercept(ARGS args, Func<ARGS, RESULT> inner);

		public override int Priority {
			get { return 0; }
		}

		/// <summary>
		/// The default accepts every action; override it to leave some actions unwrapped.
		/// </summary>
		protected virtual bool CanIntercept(ACTION action) {
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected sealed override void Tune(ACTION action, IActionManager actionManager) {
			if (CanIntercept(action)) {
				action.AddInterceptor(new ActionInterceptor<ARGS, RESULT>(Intercept), Priority);
			}
		}
	}
}

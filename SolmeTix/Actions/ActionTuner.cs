/*
 * Adapts a build part into a tuner: CanBuild accepts every action and Build forwards to Tune, both
 * sealed and hidden from editors, so subclasses implement only Tune.
 */
using System.ComponentModel;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
	public abstract class ActionTuner<ACTION> : BuildPart<ACTION, IActionManager>, IActionTuner
		where ACTION : IAction
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected sealed override bool CanBuild(ACTION item, IActionManager arg)
		{
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected sealed override void Build(ACTION action, IActionManager actionManager)
		{
			Tune(action, actionManager);
		}

		protected abstract void Tune(ACTION action, IActionManager actionManager);
	}
}

/*
 * Runs a list of inner tuners against one action, wrapping it anew for each tuner's type. The
 * action manager is passed as the only build argument, and tuners whose CanBuild rejects the
 * wrapped action are skipped.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
	internal abstract class TunerWrapper<ACTION> : ActionTuner<ACTION>
		where ACTION:IAction
	{
		protected abstract IEnumerable<Pair<IActionTuner, Type>> Tuners
		{
			get;
		}

		protected abstract IAction Wrap(IAction action, Type type);

		protected override void Tune(ACTION action, IActionManager actionManager)
		{
			foreach (var tunerPair in Tuners)
			{
				var wrapped = Wrap(action, tunerPair.Item2);
				var args = new object[] { actionManager };
				if (tunerPair.Item1.CanBuild(wrapped, args))
					tunerPair.Item1.Build(wrapped, args);
			}
		}
	}
}

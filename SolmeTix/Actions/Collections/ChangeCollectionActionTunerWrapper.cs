/*
 * Selects the exported change-collection tuners that fit one owner type T and item type P. It
 * wraps an action for them in an add wrapper when the action is IAddCollectionItemAction<,>, and
 * otherwise in a remove wrapper, closed over T, P and the tuner's interface.
 */
using System.Collections.Generic;
using System;
using SolmeTix.Utils;
using System.Linq;
using SolmeTix.Actions;
using SolmeTix.Actions.Collections;
using System.Reflection;

namespace SolmeTix.Actions.Collections
{
	internal class ChangeCollectionActionTunerWrapper<T, P> : TunerWrapper<IChangeCollectionAction<T, P>>
	{
		private static IEnumerable<Pair<IActionTuner, Type>> _tuners;
		protected override IEnumerable<Pair<IActionTuner, Type>> Tuners
		{
			get
			{
				if (_tuners == null)
					_tuners = ExportedTuners.ChangeCollectionTuners
						.Select(tuner => new { tuner, actionType = tuner.GetType().GetGenericArgument(typeof(ActionTuner<>)) })
						.Select(a => new { a, types = a.actionType == null ? new Type[] { } : a.actionType.GetGenericArguments(typeof(IChangeCollectionAction<,>)) })
						.Where(a => a.types.Length > 0 && a.types[0].IsInterface && typeof(T).Is(a.types[0]) && typeof(P) == a.types[1])
						.Select(a => new Pair<IActionTuner, Type>(a.a.tuner, a.types[0]))
						.ToArray();

				return _tuners;
			}
		}

		protected override IAction Wrap(IAction action, Type type)
		{
			Type wrapperType = action.GetType().Is(typeof(IAddCollectionItemAction<,>)) 
				? typeof(AddItemTemporaryActionWrapper<,,>) 
				: typeof(RemoveItemTemporaryActionWrapper<,,>);

			var t = wrapperType.MakeGenericType(typeof(T), typeof(P), type);
			return (IAction)Activator.CreateInstance(t, action);
		}
	}
}

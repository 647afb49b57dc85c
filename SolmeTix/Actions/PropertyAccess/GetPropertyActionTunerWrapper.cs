/*
 * Finds the exported get-property tuners that apply to properties of type P on T through an
 * interface, and wraps the action so each tuner sees it as an action on that interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Utils;
using System.Linq.Expressions;
using System.ComponentModel.Composition;

namespace SolmeTix.Actions.PropertyAccess
{
    class GetPropertyActionTunerWrapper<T, P> : TunerWrapper<IGetPropertyAction<T, P>>
    {
        /// <summary>
        /// Static in a generic class, so each closed T and P pair gets its own cache, filled on
        /// first read.
        /// </summary>
        private static IEnumerable<Pair<IActionTuner, Type>> _tuners;

        protected override IEnumerable<Pair<IActionTuner, Type>> Tuners
        {
            get 
            {
                // Example: for T implementing INamed and P string, a tuner deriving from
                // ActionTuner<IGetPropertyAction<INamed, string>> is kept together with INamed; P
                // must match exactly, and tuners not derived from ActionTuner<> are dropped.
                if (_tuners == null)
                    _tuners = (from tuner in ExportedTuners.GetPropertyTuners
                             let type = tuner.GetType().GetGenericArgument(typeof(ActionTuner<>))
                             let types = type == null ? new Type[] { } : type.GetGenericArguments(typeof(IGetPropertyAction<,>))
                             where
                                    types.Length > 0
                                    && types[0].IsInterface
                                    && typeof (T).Is(types[0])
                                    && typeof (P) == types[1]
                             select new Pair<IActionTuner, Type>(tuner, types[0])
                             ).ToArray();

                return _tuners;
            }
        }

        protected override IAction Wrap(IAction action, Type type)
        {
            Type actionType = typeof(GetPropertyTemporaryActionWrapper<,,>).MakeGenericType(new Type[] { typeof(T), typeof(P), type });
            return (IAction)Activator.CreateInstance(actionType, action);
        }
    }
}

/*
 * Picks the exported set-property tuners that apply to ISetPropertyAction<T, P> and wraps actions
 * for them. A tuner qualifies when its ActionTuner<> argument is an ISetPropertyAction<,> whose
 * owner type is an interface that T implements and whose property type equals P exactly. For
 * example, a tuner for ISetPropertyAction<INamed, string> applies to T = Person implementing
 * INamed with P = string, but not with P = object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Actions.PropertyAccess
{
    internal class SetPropertyActionTunerWrapper<T, P> : TunerWrapper<ISetPropertyAction<T, P>>
    {
        private static IEnumerable<Pair<IActionTuner, Type>> _tuners;
        protected override IEnumerable<Pair<IActionTuner, Type>> Tuners
        {
            get
            {
                // Filtered once and cached in a static field, which is separate for each closed T
                // and P.
                if (_tuners == null)
                {
                    _tuners = ExportedTuners.SetPropertyTuners.Select(tuner => new
                    {
                        tuner,
                        actionType = tuner.GetType().GetGenericArgument(typeof(ActionTuner<>))
                    })
                    .Select(a => new
                    {
                        a.tuner,
                        types = a.actionType == null ? new Type[0] : a.actionType.GetGenericArguments(typeof(ISetPropertyAction<,>))
                    })
                    .Where(a => a.types.Length > 0 &&
                                a.types[0].IsInterface &&
                                typeof(T).Is(a.types[0]) && typeof(P) == a.types[1])
                    .Select(a => new Pair<IActionTuner, Type>(a.tuner, a.types[0]))
                    .ToArray();
                }

                return _tuners;
            }
        }

        /// <summary>
        /// Closes SetPropertyTemporaryActionWrapper over T, P and the tuner's owner interface, then
        /// passes the action to its constructor.
        /// </summary>
        protected override IAction Wrap(IAction action, Type type)
        {
            var wrapperType = typeof(SetPropertyTemporaryActionWrapper<,,>).MakeGenericType(typeof(T), typeof(P), type);
            return (IAction)Activator.CreateInstance(wrapperType, action);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Actions.CustomActions
{
    /// <summary>
    /// Hands exported method-call tuners aimed at a base type or interface of the instance type
    /// the action seen as theirs, as the property tuner wrappers do.
    /// </summary>
    internal abstract class MethodCallActionTunerWrapper<ACTION> : TunerWrapper<ACTION>
        where ACTION : IAction
    {
        private static readonly Type[] _wrapperDefs =
        {
            typeof(MethodCallTemporaryActionWrapper<,,>), typeof(MethodCallTemporaryActionWrapper<,,,>),
            typeof(MethodCallTemporaryActionWrapper<,,,,>), typeof(MethodCallTemporaryActionWrapper<,,,,,>)
        };

        /// <summary>
        /// Static per closed ACTION, so the filtered list is built once and reused.
        /// </summary>
        private static IEnumerable<Pair<IActionTuner, Type>> _tuners;

        protected override IEnumerable<Pair<IActionTuner, Type>> Tuners
        {
            get
            {
                // Keeps tuners of the same action definition whose instance type is another type
                // the instance type is, with the same argument and result types; tuners of the
                // instance type itself reach the action directly.
                if (_tuners == null)
                {
                    var args = typeof(ACTION).GetGenericArguments();
                    _tuners = (from tuner in ExportedTuners.MethodCallTuners
                               let type = tuner.GetType().GetGenericArgument(typeof(ActionTuner<>))
                               where type.GetGenericTypeDefinition() == typeof(ACTION).GetGenericTypeDefinition()
                               let types = type.GetGenericArguments()
                               where types[0] != args[0] && args[0].Is(types[0]) && types.Skip(1).SequenceEqual(args.Skip(1))
                               select new Pair<IActionTuner, Type>(tuner, types[0])
                              ).ToArray();
                }

                return _tuners;
            }
        }

        /// <summary>
        /// The wrapper is closed over the action's type arguments plus the tuner's type, e.g.
        /// (Order, int, int, IOrder).
        /// </summary>
        protected override IAction Wrap(IAction action, Type type)
        {
            var args = typeof(ACTION).GetGenericArguments();
            var wrapperType = _wrapperDefs[args.Length - 2].MakeGenericType(args.Concat(new[] { type }).ToArray());
            return (IAction)Activator.CreateInstance(wrapperType, action);
        }
    }

    internal class MethodCallActionTunerWrapper<TYPE, RESULT> : MethodCallActionTunerWrapper<IMethodCallAction<TYPE, RESULT>> { }

    internal class MethodCallActionTunerWrapper<TYPE, ARG, RESULT> : MethodCallActionTunerWrapper<IMethodCallAction<TYPE, ARG, RESULT>> { }

    internal class MethodCallActionTunerWrapper<TYPE, ARG1, ARG2, RESULT> : MethodCallActionTunerWrapper<IMethodCallAction<TYPE, ARG1, ARG2, RESULT>> { }

    internal class MethodCallActionTunerWrapper<TYPE, ARG1, ARG2, ARG3, RESULT> : MethodCallActionTunerWrapper<IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>> { }
}

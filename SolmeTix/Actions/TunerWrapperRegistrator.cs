/*
 * Registers open generic tuner wrapper types with the action manager configuration: one each for
 * property set, property get and collection change actions, and four for method call actions.
 */
using System.ComponentModel.Composition;

using SolmeTix.Actions.Collections;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Actions.PropertyAccess;

namespace SolmeTix.Actions
{
    class TunerWrapperRegistrator : IActionTunersRegistrator
    {
        /// <summary>
        /// Registers open generic wrapper types. The configuration supplies both type arguments
        /// when it closes them.
        /// </summary>
        public void RegisterTuners(IActionManagerConfiguration config)
        {
            config.RegisterActionTuner(typeof(SetPropertyActionTunerWrapper<,>));
            config.RegisterActionTuner(typeof(GetPropertyActionTunerWrapper<,>));
            config.RegisterActionTuner(typeof(ChangeCollectionActionTunerWrapper<,>));
            // MethodCallActionTunerWrapper is registered at each arity from two to five type
            // parameters; each arity is a distinct open generic type, so each needs its own call.
            config.RegisterActionTuner(typeof(MethodCallActionTunerWrapper<,>));
            config.RegisterActionTuner(typeof(MethodCallActionTunerWrapper<,,>));
            config.RegisterActionTuner(typeof(MethodCallActionTunerWrapper<,,,>));
            config.RegisterActionTuner(typeof(MethodCallActionTunerWrapper<,,,,>));
        }
    }
}

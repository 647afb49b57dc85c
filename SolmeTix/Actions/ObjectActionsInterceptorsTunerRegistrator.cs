/*
 * Registers four open generic tuner types on the configuration: a get-property tuner, a
 * set-property tuner, and method-call tuners with two and with three type parameters.
 */
using System.ComponentModel.Composition;

namespace SolmeTix.Actions
{
    class ObjectActionsInterceptorsTunerRegistrator : IActionTunersRegistrator
    {
        public void RegisterTuners(IActionManagerConfiguration config)
        {
            config.RegisterActionTuner(typeof(ObjectInterceptorGetPropertyActionTuner<,>));
            config.RegisterActionTuner(typeof(ObjectInterceptorSetPropertyActionTuner<,>));
            config.RegisterActionTuner(typeof(ObjectInterceptorMethodCallActionTuner<,>));
            config.RegisterActionTuner(typeof(ObjectInterceptorMethodCallActionTuner<,,>));
        }
    }
}

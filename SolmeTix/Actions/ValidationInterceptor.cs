/*
 * Validates an executable action's arguments before it runs: the tuner adds an interceptor at
 * validation priority that checks the arguments with the action's validator and then hands them
 * unchanged to the inner action.
 */
using SolmeTix.Validation;


namespace SolmeTix.Actions
{
    public class ValidationInterceptor<ARGS, RESULT> : ActionTuner<IExecutableAction<ARGS, RESULT>>
    {
        protected override void Tune(IExecutableAction<ARGS, RESULT> action, IActionManager actionManager)
        {
            var validator = action.Validator;

            action.AddInterceptor(new ActionInterceptor<ARGS, RESULT>((args, innerAction) =>
            {
                validator.Validate<ARGS>(args, ExceptionAction.Default);
                return innerAction(args);
            }), Constants.InterceptorsPriority.ValidationPriority);
        }
    }
}

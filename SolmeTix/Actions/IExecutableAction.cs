/*
 * Runs ARGS to a RESULT; interceptors, added with an integer priority and removable again, can
 * wrap that execution.
 */
namespace SolmeTix.Actions
{
    public interface IExecutableAction<ARGS, RESULT> : IAction
    {
        RESULT Execute(ARGS actionArgs);
        void AddInterceptor(ActionInterceptor<ARGS, RESULT> interceptor, int priority);
        void RemoveInterceptor(ActionInterceptor<ARGS, RESULT> interceptor);
    }
}

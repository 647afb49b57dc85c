/*
 * Limits a method-call interceptor to actions named exactly "ToString", compared case-sensitively.
 */
namespace SolmeTix.Actions.CustomActions
{
    public abstract class ToStringInterceptor<TYPE> : MethodCallInterceptor<TYPE, string>
    {
        protected override bool CanIntercept(string actionName)
        {
            return actionName == "ToString";
        }
    }
}

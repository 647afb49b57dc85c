/*
 * Internal untyped interceptor invoked with an argument object and an inner action object.
 */
namespace SolmeTix.Actions
{
    interface IObjectInterceptor
    {
        object Invoke(object args, object innerAction);
    }
}

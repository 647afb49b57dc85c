/*
 * Narrows a MethodCallInterceptor returning Int32 to actions named exactly GetHashCode.
 */
namespace SolmeTix.Actions.CustomActions {
    using System;


    public abstract class GetHashCodeInterceptor<TYPE> : MethodCallInterceptor<TYPE, Int32> {
        protected override bool CanIntercept(string actionName) {
            return actionName == "GetHashCode";
        }
    }
}

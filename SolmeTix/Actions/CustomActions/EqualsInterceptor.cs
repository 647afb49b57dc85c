namespace SolmeTix.Actions.CustomActions {
	/// <summary>
	/// Base class for the equals interceptors
	/// </summary>
	public abstract class EqualsInterceptor<TYPE> : MethodCallInterceptor<TYPE, object, bool> {

		/// <summary>
		/// Performs the interception and calls the target action.
		/// </summary>
		protected abstract override bool Intercept(TYPE instance, object obj);

		/// <summary>
		/// Checks if custom action with the given name can be intercepted with the interceptor.
		/// </summary>
		protected override bool CanIntercept(string actionName) {
			// The comparison is exact and case-sensitive, so this only applies to an action named
			// "Equals".
			return actionName == "Equals";
		}
	}
}

/*
 * Base for property-get interceptors: the sealed Intercept stores the inner getter and owner in
 * thread-static fields, calls the derived one-argument Intercept, and restores the previous values
 * afterwards. Inside that call, Invoke() runs the inner getter for the current owner. CanIntercept
 * limits the interceptor to the property named by the constructor expression, or to every property
 * when none was given.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Actions.PropertyAccess
{
	public abstract class GetInterceptor<TYPE, PROPERTY> : Interceptor<IGetPropertyAction<TYPE, PROPERTY>, TYPE, PROPERTY>
	{
		/// <summary>
		/// Null when the parameterless constructor is used, which makes CanIntercept accept every
		/// property name.
		/// </summary>
		private PropertyInfo property;

        /// <summary>
        /// Static per closed generic type, so all instances for the same TYPE and PROPERTY on one
        /// thread share these two fields.
        /// </summary>
        [ThreadStatic]
        private static Func<TYPE, PROPERTY> _currentInnerAction;

        [ThreadStatic]
        private static TYPE _currentArgs;

		public GetInterceptor()
		{
		}

		public GetInterceptor(Expression<Func<TYPE, PROPERTY>> propertyExpression)
		{
			property = Type<TYPE>.GetProperty(propertyExpression);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override sealed Boolean CanIntercept(IGetPropertyAction<TYPE, PROPERTY> action)
		{
			return CanIntercept(action.PropertyName);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override sealed PROPERTY Intercept(TYPE owner, Func<TYPE, PROPERTY> action)
		{
            // Saving and restoring the old values lets a get made from inside Intercept(owner)
            // nest; the outer call's Invoke still reaches its own inner getter afterwards.
            var oldArgs = _currentArgs;
            var oldInnerAction = _currentInnerAction;

            _currentInnerAction = action;
            _currentArgs = owner;

            try
            {
                return Intercept(owner);
            }
            finally
            {
                _currentInnerAction = oldInnerAction;
                _currentArgs = oldArgs;
            }
		}

		protected abstract PROPERTY Intercept(TYPE owner);

		protected virtual Boolean CanIntercept(String propertyName)
		{
			return (property == null) || (property.Name == propertyName);
		}

		/// <summary>
		/// Only meaningful while Intercept(owner) is running on the same thread, since that is when
		/// the fields hold the inner getter and owner.
		/// </summary>
		protected PROPERTY Invoke()
		{
			return _currentInnerAction(_currentArgs);
		}
	}
}

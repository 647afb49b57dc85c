/*
 * Base for property-setter interceptors that lets subclasses work with the owner and the new
 * value. The sealed Intercept stores the inner action and arguments in thread-static fields, calls
 * the abstract Intercept(instance, value), and then restores the previous values. Nested
 * interceptions on one thread therefore each see their own pair, and the Invoke overloads read
 * those fields to continue the chain.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace SolmeTix.Actions.PropertyAccess
{
    public abstract class SetInterceptor<TYPE, PROPERTY> : Interceptor<ISetPropertyAction<TYPE, PROPERTY>, SetPropertyActionArgs<TYPE, PROPERTY>, bool>
    {
        public SetInterceptor() { }

        /// <summary>
        /// Restricts interception to the property in the expression; the parameterless constructor
        /// leaves property null and so matches every property.
        /// </summary>
        public SetInterceptor(Expression<Func<TYPE, PROPERTY>> propertyExpression)
        {
            property = Type<TYPE>.GetProperty(propertyExpression);
        }

        /// <summary>
        /// Thread-static and separate for each closed TYPE and PROPERTY pair, so concurrent setters
        /// on other threads do not see these values.
        /// </summary>
        [ThreadStatic]
        private static Func<SetPropertyActionArgs<TYPE, PROPERTY>, bool> _currentInnerAction;
        [ThreadStatic]
        private static SetPropertyActionArgs<TYPE, PROPERTY> _currentArgs;

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override bool CanIntercept(ISetPropertyAction<TYPE, PROPERTY> action)
        {
            return CanIntercept(action.PropertyName);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override bool Intercept(SetPropertyActionArgs<TYPE, PROPERTY> args, Func<SetPropertyActionArgs<TYPE, PROPERTY>, bool> action)
        {
            // The previous values are saved so that a nested interception on the same thread can
            // restore them in the finally block.
            var oldInnerAction = _currentInnerAction;
            var oldArgs = _currentArgs;

            _currentInnerAction = action;
            _currentArgs = args;

            try
            {
                return Intercept(args.Owner, args.Value);
            }
            finally
            {
                _currentInnerAction = oldInnerAction;
                _currentArgs = oldArgs;
            }
        }

        protected abstract bool Intercept(TYPE instance, PROPERTY value);

        private PropertyInfo property;

        protected virtual bool CanIntercept(string propertyName)
        {
            // A null property accepts every property name.
            return property == null || property.Name == propertyName;
        }

        /// <summary>
        /// Only meaningful while Intercept is running on the same thread; otherwise the fields hold
        /// their default null.
        /// </summary>
        protected bool Invoke()
        {
            return _currentInnerAction(_currentArgs);
        }

        protected bool Invoke(PROPERTY value)
        {
            // Keeps the original owner but passes a different value down the chain, e.g. a clamped
            // or trimmed one.
            return _currentInnerAction(new SetPropertyActionArgs<TYPE, PROPERTY>(_currentArgs.Owner, value));
        }
    }
}

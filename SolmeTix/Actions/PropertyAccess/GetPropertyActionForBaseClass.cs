/*
 * Serves get-property requests declared against TYPE by dispatching on each owner's runtime type.
 * For a runtime type it finds the class or interface that declares the property and builds a
 * nested ActionWrapper closed over that type. Execute, GetValueCore and validation are then
 * forwarded to the IGetPropertyAction registered for it. Wrappers are kept per runtime type in a
 * dictionary guarded by a lock. Interceptors and rule editing are not supported here and throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Proxy;
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions.PropertyAccess
{
    [SkipTuning]
    internal class GetPropertyActionForBaseClass<TYPE, PROPERTY> : IGetPropertyAction<TYPE, PROPERTY>
    {
        private readonly string _propertyName;
        private IActionValidator _validator;

        /// <summary>
        /// Read and written only under the lock in GetWrapper.
        /// </summary>
        private Dictionary<Type, IActionWrapper> _wrappers = new Dictionary<Type, IActionWrapper>();

        public GetPropertyActionForBaseClass(string propertyName)
        {
            _propertyName = propertyName;
            _validator = new ActionValidator(this);
        }

        PROPERTY IGetPropertyAction<TYPE, PROPERTY>.GetValueCore(TYPE owner)
        {
            // The owner must be non-null. Its runtime type, not TYPE, picks the wrapper, so a Cat
            // passed as an Animal reaches the action for the type that declares the property on
            // Cat.
            Type ownerType = owner.GetType();
            return this.GetWrapper(ownerType).GetValueCore(owner);
        }

        PROPERTY IExecutableAction<TYPE, PROPERTY>.Execute(TYPE args)
        {
            Type ownerType = args.GetType();
            return this.GetWrapper(ownerType).Execute(args);
        }

        private IActionWrapper GetWrapper(Type ownerType)
        {
            lock (_wrappers)
                return _wrappers.FindOrAdd(ownerType, () =>
                 {
                     Type proxyType = ownerType;

                     // For types marked with ProxyAttribute, the property is looked up on the base
                     // type instead.
                     if (ownerType.GetCustomAttribute<ProxyAttribute>(false) != null)
                         proxyType = ownerType.BaseType;

                     Type wrappedOwnerInterface = proxyType.GetPropertyEx(_propertyName).DeclaringType;

                     // For an interface TYPE, the declaring type comes from the member that
                     // implements TYPE's property, which can differ from the member found just
                     // above.
                     if (typeof(TYPE).IsInterface)
                     {
                         var property = proxyType.GetInterfacePropertyImpl(typeof(TYPE), _propertyName);
                         wrappedOwnerInterface = property.DeclaringType;
                     }

                     // ActionWrapper<> is nested in a generic class, so its open definition takes
                     // TYPE and PROPERTY before its own T. Here T becomes the declaring type.
                     var wrapperType = typeof (ActionWrapper<>).MakeGenericType(typeof (TYPE), typeof (PROPERTY),
                         wrappedOwnerInterface);
                     // The arguments match the wrapper's (IActionManager, string) constructor. The
                     // manager comes from Type<IActionManager>.GetInstance().
                     return (IActionWrapper) Activator.CreateInstance(wrapperType, Type<IActionManager>.GetInstance(), _propertyName);
                 });     
        }

        void IExecutableAction<TYPE, PROPERTY>.AddInterceptor(ActionInterceptor<TYPE, PROPERTY> interceptor, int priority)
        {
            throw new NotSupportedException();
        }

        void IExecutableAction<TYPE, PROPERTY>.RemoveInterceptor(ActionInterceptor<TYPE, PROPERTY> interceptor)
        {
            throw new NotSupportedException();
        }

        IActionValidator IAction.Validator
        {
            get { return _validator; }
        }

        string IObjectPropertyAction.PropertyName
        {
            get { return _propertyName; }
        }

        /// <summary>
        /// The dispatching action reports no attributes of its own.
        /// </summary>
        public IEnumerable<Attribute> PropertyAttributes
        {
            get { yield break; }
        }

        private interface IActionWrapper
        {
            PROPERTY Execute(TYPE args);

            PROPERTY GetValueCore(TYPE owner);

            IValidationResult Validate(object args, ExceptionAction exceptionAction);
        }

        /// <summary>
        /// Binds the TYPE-level calls to the action for T, casting each argument down to T.
        /// </summary>
        private class ActionWrapper<T> : IActionWrapper where T : TYPE
        {
            private IGetPropertyAction<T, PROPERTY> action;

            public ActionWrapper(IActionManager actionManager, string propertyName)
            {
                // The action is looked up once per wrapper, so caching the wrapper per type also
                // caches this lookup.
                action = actionManager.GetAction<IGetPropertyAction<T, PROPERTY>>(
                    propertyName);
            }

            public PROPERTY Execute(TYPE args)
            {
                return action.Execute((T)(object)args);
            }

            public PROPERTY GetValueCore(TYPE owner)
            {
                return action.GetValueCore((T)(object)owner);
            }

            public IValidationResult Validate(object args, ExceptionAction exceptionAction)
            {
                return action.Validator.Validate((T)args, exceptionAction);
            }
        }

        private class ActionValidator : IActionValidator
        {
            private GetPropertyActionForBaseClass<TYPE, PROPERTY> action;

            public ActionValidator(GetPropertyActionForBaseClass<TYPE, PROPERTY> action)
            {
                this.action = action;
            }

            IValidationResult IActionValidator.Validate<ARGS>(ARGS args, ExceptionAction actionOnException)
            {
                // A null argument has no runtime type to dispatch on, so it is rejected.
                if (args == null) 
                    throw new NotSupportedException();

                return action.GetWrapper(args.GetType()).Validate(args, actionOnException);
            }

            IExtentableArgumentConverter IActionValidator.ArgumentConverter
            {
                get { throw new NotSupportedException(); }
            }

            void IActionValidator.AddRule(IRule validationRule)
            {
                throw new NotSupportedException();
            }

            IEnumerable<IRule> IActionValidator.Rules
            {
                get { throw new NotSupportedException(); }
            }
        }
    }
}

/*
 * Sets a property through a base type or interface when the owner's concrete type is only known at
 * run time. Each call takes the owner's runtime type and asks GetWrapper for the type that really
 * declares the property. It then hands the call to a cached ActionWrapper, which resolves a
 * set-property action typed for that declaring type from the action manager. The wrapper cache is
 * shared by all calls on one instance and is guarded by a lock. Validation follows the same path,
 * with the owner taken from the first tuple item.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Validation;
using SolmeTix.Utils;
using SolmeTix.Proxy;
using System.Reflection;

namespace SolmeTix.Actions.PropertyAccess
{
    [SkipTuning]
    internal class SetPropertyActionForBaseClass<TYPE, PROPERTY> : ISetPropertyAction<TYPE, PROPERTY>
    {
        /// <summary>
        /// Hides the declaring-type parameter, so wrappers for different owner types can sit in one
        /// dictionary and be called with TYPE-typed arguments.
        /// </summary>
        interface IActionWrapper
        {
            bool Execute(SetPropertyActionArgs<TYPE, PROPERTY> args);
            void SetValueCore(TYPE owner, PROPERTY value);
            IValidationResult Validate(ITuple args, ExceptionAction exceptionAction);
        }

        /// <summary>
        /// T is the type that declares the property; GetWrapper builds this type by reflection, so
        /// this constructor's signature must match the Activator.CreateInstance call there.
        /// </summary>
        class ActionWrapper<T> : IActionWrapper where T : TYPE
        {
            ISetPropertyAction<T, PROPERTY> action;
            public ActionWrapper(IActionManager actionManager, string propertyName)
            {
                // The typed action is resolved once per wrapper, so each owner type pays for the
                // lookup a single time.
                action = actionManager.GetAction<ISetPropertyAction<T, PROPERTY>>(propertyName);
            }

            #region Implementation of IActionWrapper

            public bool Execute(SetPropertyActionArgs<TYPE, PROPERTY> args)
            {
                // The cast of the owner to T relies on GetWrapper having picked T from this
                // owner's own runtime type.
                return action.Execute(new SetPropertyActionArgs<T, PROPERTY>((T)args.Owner, args.Value));
            }

            public void SetValueCore(TYPE owner, PROPERTY value)
            {
                action.SetValueCore((T)owner, value);
            }

            public IValidationResult Validate(ITuple args, ExceptionAction exceptionAction)
            {
                // Item 0 must be the owner and item 1 the new value; a tuple of any other shape
                // fails on these casts.
                var pairArgs = new Pair<T, PROPERTY>((T)args.Items[0], (PROPERTY)args.Items[1]);
                return action.Validator.Validate(pairArgs, exceptionAction);
            }

            #endregion
        }

        /// <summary>
        /// Only Validate is supported; every other member throws NotSupportedException.
        /// </summary>
        class ActionValidator : IActionValidator
        {
            SetPropertyActionForBaseClass<TYPE, PROPERTY> action;
            public ActionValidator(SetPropertyActionForBaseClass<TYPE, PROPERTY> action)
            {
                this.action = action;
            }
            #region IActionValidator Members

            public IValidationResult Validate<ARGS>(ARGS args, ExceptionAction actionOnException)
            {
                if (args == null)
                {
                    throw new NotSupportedException();
                }

                var pairArgs = args as ITuple;

                if (pairArgs != null)
                {
                    // The wrapper is picked from the runtime type of the first tuple item, so a
                    // null owner there throws before any validation runs.
                    return action.GetWrapper(pairArgs.Items[0].GetType()).Validate(pairArgs, actionOnException);
                }

                throw new NotSupportedException();
            }

            public IExtentableArgumentConverter ArgumentConverter
            {
                get { throw new NotSupportedException(); }
            }

            public void AddRule(IRule validationRule)
            {
                throw new NotSupportedException();
            }

            public IEnumerable<IRule> Rules
            {
                get { throw new NotSupportedException(); }
            }

            #endregion
        }

        readonly string _propertyName;
        IActionValidator _validator;
        /// <summary>
        /// Wrappers keyed by the owner's runtime type, filled lazily by GetWrapper and locked on
        /// every access.
        /// </summary>
        Dictionary<Type, IActionWrapper> wrappers = new Dictionary<Type, IActionWrapper>();
        public SetPropertyActionForBaseClass(string propertyName)
        {
            _propertyName = propertyName;
            _validator = new ActionValidator(this);
        }


        #region ISetPropertyAction<TYPE,PROPERTY> Members

        void ISetPropertyAction<TYPE, PROPERTY>.SetValueCore(TYPE owner, PROPERTY value)
        {
            // GetType on a null owner throws NullReferenceException, so owner must not be null;
            // Execute has the same rule for args.Owner.
            var ownerType = owner.GetType();

            GetWrapper(ownerType).SetValueCore(owner, value);
        }

        #endregion

        #region IExecutableAction<SetPropertyActionArgs<TYPE,PROPERTY>,bool> Members

        bool IExecutableAction<SetPropertyActionArgs<TYPE, PROPERTY>, bool>.Execute(SetPropertyActionArgs<TYPE, PROPERTY> args)
        {
            var ownerType = args.Owner.GetType();

            return GetWrapper(ownerType).Execute(args);
        }

        private IActionWrapper GetWrapper(Type ownerType)
        {
            // The factory below runs while the lock is held, so a lookup never sees a half-built
            // wrapper for the same owner type.
            lock (wrappers)
                return wrappers.FindOrAdd(ownerType, () =>
                {
                    var proxiedType = ownerType;
                    // ProxyAttribute is checked on the type itself (inherit is false); for a
                    // proxy, the property is looked up on its base type instead.
                    if (ownerType.GetCustomAttribute<ProxyAttribute>(false) != null)
                        proxiedType = ownerType.BaseType;


                    Type valuePropertyDeclaringType = proxiedType.GetPropertyEx(_propertyName).DeclaringType;

                    // When TYPE is an interface, the declaring type comes from the member that
                    // implements the interface property, which may differ from the one
                    // GetPropertyEx finds by name.
                    if (typeof(TYPE).IsInterface)
                    {
                        var interfaceProperty = proxiedType.GetInterfacePropertyImpl(typeof(TYPE), _propertyName);
                        valuePropertyDeclaringType = interfaceProperty.DeclaringType;
                    }
                    // ActionWrapper<> nested in a generic class has three type parameters at run
                    // time: the outer TYPE and PROPERTY, followed by its own T. That is why the
                    // array has three elements.
                    var wrapperType = typeof(ActionWrapper<>).MakeGenericType(
                                new Type[] { typeof(TYPE), typeof(PROPERTY), valuePropertyDeclaringType });

                    return (IActionWrapper)Activator.CreateInstance(wrapperType,
                        Type<IActionManager>.GetInstance(),
                        _propertyName);
                });
        }

        void IExecutableAction<SetPropertyActionArgs<TYPE, PROPERTY>, bool>.AddInterceptor(ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> interceptor, int priority)
        {
            throw new NotSupportedException();
        }

        void IExecutableAction<SetPropertyActionArgs<TYPE, PROPERTY>, bool>.RemoveInterceptor(ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> interceptor)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IAction Members

        IActionValidator IAction.Validator
        {
            get { return _validator; }
        }

        #endregion

        #region IObjectPropertyAction Members

        string IObjectPropertyAction.PropertyName
        {
            get { return _propertyName; }
        }

        public IEnumerable<Attribute> PropertyAttributes
        {
            // Yields an empty sequence, so no attributes are reported for the property.
            get { yield break; }
        }

        #endregion
    }
}

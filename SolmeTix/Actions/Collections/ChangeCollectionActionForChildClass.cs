/*
 * Presents a collection-change action for TYPE by delegating to a wrapper built for the class that
 * declares the property, with the open wrapper type supplied by a subclass. The constructor
 * resolves the property, stepping from a proxy type to its base, closes the wrapper over TYPE,
 * ITEM and the declaring type, and creates it with the action manager and property name.
 * Execution, validation and the property name all pass through that wrapper. Interceptors, added
 * rules and the argument converter are not supported and throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions.Collections
{
    internal abstract class ChangeCollectionActionForChildClass<TYPE, ITEM> : IChangeCollectionAction<TYPE, ITEM>, IObjectPropertyAction
    {
        protected readonly IActionWrapper _wrapper;

        private IActionValidator _validator;

        public ChangeCollectionActionForChildClass(string propertyName)
        {
            Type entityType = typeof(TYPE);
            // The attribute is looked up without inheritance, so only the proxy type itself is
            // replaced by its base for the property lookup.
            if (entityType.GetCustomAttribute<Proxy.ProxyAttribute>(false) != null)
            {
                entityType = entityType.BaseType;
            }
            // Public and non-public instance properties are both searched; an inherited property
            // reports its base class as DeclaringType.
            var property = entityType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // WrapperType must be an open generic with three parameters; for TYPE Child and a
            // property declared on Parent this builds WrapperType<Child, ITEM, Parent>.
            Type wrapperType = WrapperType.MakeGenericType(typeof(TYPE), typeof(ITEM), property.DeclaringType);
            // The closed wrapper type needs a constructor taking an IActionManager and a string,
            // or CreateInstance throws.
            _wrapper = (IActionWrapper)Activator.CreateInstance(wrapperType, Type<IActionManager>.GetInstance(), propertyName);
            // The validator keeps a back-reference so it can reach _wrapper when validating.
            _validator = new ActionValidator(this);
        }

        protected abstract Type WrapperType { get; }

        #region IExecutableAction<...> Members

        bool IExecutableAction<ChangeCollectionActionArgs<TYPE, ITEM>, bool>.Execute(ChangeCollectionActionArgs<TYPE, ITEM> args)
        {
            return _wrapper.Execute(args);
        }

        /// <summary>
        /// Any interceptor is refused because this action has no pipeline of its own to put it in.
        /// </summary>
        void IExecutableAction<ChangeCollectionActionArgs<TYPE, ITEM>, bool>.AddInterceptor(ActionInterceptor<ChangeCollectionActionArgs<TYPE, ITEM>, bool> interceptor, int priority)
        {
            throw new NotSupportedException();
        }

        void IExecutableAction<ChangeCollectionActionArgs<TYPE, ITEM>, bool>.RemoveInterceptor(ActionInterceptor<ChangeCollectionActionArgs<TYPE, ITEM>, bool> interceptor)
        {
            throw new NotSupportedException();
        }

        #endregion

        IActionValidator IAction.Validator { get { return _validator; } }

        string IObjectPropertyAction.PropertyName { get { return _wrapper.PropertyName; } }

        #region ActionWrapper Members

        protected abstract class ActionWrapper<T> : IActionWrapper
        {
            protected readonly IChangeCollectionAction<T, ITEM> _action;
            public ActionWrapper(IChangeCollectionAction<T, ITEM> action)
            {
                _action = action;
            }

            public bool Execute(ChangeCollectionActionArgs<TYPE, ITEM> args)
            {
                // Only collection, index and item are copied into the new args typed for T.
                return _action.Execute(new ChangeCollectionActionArgs<T, ITEM>(args.Collection, args.Index, args.Item));
            }

            public IValidationResult Validate(ITuple args, ExceptionAction exceptionAction)
            {
                // A Type as second element selects validation of a (T, Type) pair; anything else
                // is cast to ITEM and validated as a (T, ITEM) pair.
                if (args.Items[1] != null && args.Items[1] is Type)
                {
                    // The casts throw InvalidCastException if the tuple's first element is not a
                    // T.
                    return _action.Validator.Validate(new Pair<T, Type>((T)args.Items[0], (Type)args.Items[1]), exceptionAction);
                }
                var argument = new Pair<T, ITEM>((T)args.Items[0], (ITEM)args.Items[1]);
                return _action.Validator.Validate(argument, exceptionAction);
            }

            public string PropertyName { get { return _action.PropertyName; } }
        }

        #endregion

        private class ActionValidator : IActionValidator
        {
            private ChangeCollectionActionForChildClass<TYPE, ITEM> action;

            public ActionValidator(ChangeCollectionActionForChildClass<TYPE, ITEM> action)
            {
                this.action = action;
            }

            #region IActionValidator Methods

            IValidationResult IActionValidator.Validate<ARGS>(ARGS args, ExceptionAction actionOnException)
            {
                // Null and every non-tuple argument are refused; only tuples reach the wrapper's
                // validation.
                if (args == null) throw new NotSupportedException();

                if (args is ITuple)
                {
                    return action._wrapper.Validate((ITuple)args, actionOnException);
                }

                throw new NotSupportedException();
            }

            IExtentableArgumentConverter IActionValidator.ArgumentConverter { get { throw new NotSupportedException(); } }

            void IActionValidator.AddRule(IRule validationRule)
            {
                throw new NotSupportedException();
            }

            IEnumerable<IRule> IActionValidator.Rules
            {
                get { throw new NotSupportedException(); }
            }

            #endregion
        }

        protected interface IActionWrapper
        {
            string PropertyName { get; }
            bool Execute(ChangeCollectionActionArgs<TYPE, ITEM> args);
            IValidationResult Validate(ITuple args, ExceptionAction exceptionAction);
        }

        /// <summary>
        /// Always empty: the iterator yields nothing.
        /// </summary>
        public IEnumerable<Attribute> PropertyAttributes
        {
            get { yield break; }
        }
    }
}

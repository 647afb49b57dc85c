/*
 * Routes a collection-change action to a wrapper chosen by the owner's runtime type. Execute and
 * validation both look up, or build once, a wrapper for that type in a locked dictionary cache,
 * and then delegate to it. Each wrapper's type is the generic WrapperType closed over TYPE, ITEM
 * and the type that declares the property. Interceptor and rule management are unsupported and
 * throw NotSupportedException.
 */
using SolmeTix.Validation;
using SolmeTix.Utils;
using System;
using System.Collections.Generic;
using SolmeTix.Proxy;
namespace SolmeTix.Actions.Collections
{
    abstract class ChangeCollectionActionForBaseClass<TYPE, ITEM> : IChangeCollectionAction<TYPE, ITEM>
    {
        readonly string _propertyName;
        IActionValidator _validator;

        protected abstract Type WrapperType
        {
            get;
        }

        /// <summary>
        /// Keyed by the owner's runtime type; locking the dictionary itself means concurrent
        /// callers share a single wrapper per type.
        /// </summary>
        Dictionary<Type, IActionWrapper> wrappers = new Dictionary<Type, IActionWrapper>();

        public ChangeCollectionActionForBaseClass(string propertyName)
        {
            _propertyName = propertyName;
            _validator = new ActionValidator(this);
        }

        bool IExecutableAction<ChangeCollectionActionArgs<TYPE, ITEM>, bool>.Execute(ChangeCollectionActionArgs<TYPE, ITEM> args)
        {
            // The owner's runtime type, not TYPE, selects the wrapper, so a subclass instance gets
            // a wrapper built for its own declaring type.
            Type type = args.Owner.GetType();
            return GetWrapper(type).Execute(args);
        }

        protected IActionWrapper GetWrapper(Type ownerType)
        { 
            lock (wrappers)
                return wrappers.FindOrAdd(ownerType, () =>
            {
                Type type = ownerType;
                // A type marked with ProxyAttribute (not looked up through inheritance) is swapped
                // for its base type before the property is resolved.
                if (type.GetCustomAttribute<ProxyAttribute>(false) != null)
                    type = ownerType.BaseType;
                var typeDeclarer = type.GetPropertyEx(_propertyName).DeclaringType;
                // When TYPE is an interface, the declarer becomes the type holding that interface
                // property's implementation rather than the result of the plain property lookup.
                if (typeof(TYPE).IsInterface)
                {
                    var interfaceImplProperty = type.GetInterfacePropertyImpl(typeof(TYPE), _propertyName);
                    typeDeclarer = interfaceImplProperty.DeclaringType;
                }

                // For example, TYPE=IFoo, ITEM=int and declarer Bar give WrapperType<IFoo, int,
                // Bar>, constructed with the IActionManager instance and the property name.
                var wrapperType = WrapperType.MakeGenericType(typeof(TYPE), typeof(ITEM), typeDeclarer);
                return (IActionWrapper)Activator.CreateInstance(wrapperType, Type<IActionManager>.GetInstance(), _propertyName);
            });
        }

        void IExecutableAction<ChangeCollectionActionArgs<TYPE, ITEM>, bool>.AddInterceptor(ActionInterceptor<ChangeCollectionActionArgs<TYPE, ITEM>, bool> interceptor, int priority)
        {
            throw new NotSupportedException();
        }

        void IExecutableAction<ChangeCollectionActionArgs<TYPE, ITEM>, bool>.RemoveInterceptor(ActionInterceptor<ChangeCollectionActionArgs<TYPE, ITEM>, bool> interceptor)
        {
            throw new NotSupportedException();
        }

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
            // Yields nothing, because only the property name is kept here.
            get { yield break; }
        }
        #endregion

        protected interface IActionWrapper
        {
            bool Execute(ChangeCollectionActionArgs<TYPE, ITEM> args);
            IValidationResult Validate(ITuple args, ExceptionAction exceptionAction);
        }

        protected abstract class ActionWrapper<T> : IActionWrapper where T : TYPE
        {
            protected readonly IChangeCollectionAction<T, ITEM> _action;

            public ActionWrapper(IChangeCollectionAction<T, ITEM> action)
            {
                _action = action;
            }

            public bool Execute(ChangeCollectionActionArgs<TYPE, ITEM> args)
            {
                // Repacks collection, index and item into args typed for T, so the inner action
                // receives its own argument type.
                return _action.Execute(new ChangeCollectionActionArgs<T, ITEM>(args.Collection, args.Index, args.Item));
            }

            public IValidationResult Validate(ITuple args, ExceptionAction exceptionAction)
            {
                // A second item that is a Type selects Pair<T, Type> validation; otherwise it is
                // cast to ITEM. The first item is always cast to T.
                if (args.Items[1] != null && args.Items[1] is Type)
                    return _action.Validator.Validate(new Pair<T, Type>((T)args.Items[0], (Type)args.Items[1]), exceptionAction);
                var argument = new Pair<T, ITEM>((T)args.Items[0], (ITEM)args.Items[1]);
                return _action.Validator.Validate(argument, exceptionAction);
            }

        }

        class ActionValidator : IActionValidator
        {
            private ChangeCollectionActionForBaseClass<TYPE, ITEM> action;

            public ActionValidator(ChangeCollectionActionForBaseClass<TYPE, ITEM> action)
            {
                this.action = action;
            }

            IValidationResult IActionValidator.Validate<ARGS>(ARGS args, ExceptionAction actionOnException)
            {
                // Only tuples are accepted, and the first item's runtime type picks the wrapper,
                // so that item must not be null.
                if (args == null)
                    throw new NotSupportedException();
                if (args is ITuple)
                {
                    var tuple = (ITuple)args;
                    return action.GetWrapper(tuple.Items[0].GetType()).Validate(tuple, actionOnException);
                }
                throw new NotSupportedException();
            }

            IExtentableArgumentConverter IActionValidator.ArgumentConverter
            {
                get { throw new NotSupportedException(); }
            }

            void IActionValidator.AddRule(Validation.IRule validationRule)
            {
                throw new NotSupportedException();
            }

            IEnumerable<Validation.IRule> IActionValidator.Rules
            {
                get { throw new NotSupportedException(); }
            }
        }
    }
}

/*
 * Answers property reads for TYPE by delegating to the getter action registered for the class that
 * declares the property. The constructor finds that class by reflection and closes the nested
 * ActionWrapper over it. Reads, Execute calls and validation then all pass through that wrapper,
 * which casts the object to the declaring type. Interceptor and rule management throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Proxy;
using SolmeTix.Utils;
using SolmeTix.Validation;
using ExceptionAction = SolmeTix.Validation.ExceptionAction;

namespace SolmeTix.Actions.PropertyAccess
{
    /// <summary>
    /// Действие, возвращающее значение свойства, если объект параметра не наследует тип, которому принадлежит свойство.
    /// Используется в качестве "запасного выхода" для метода <see cref="IGetPropertyAction&lt;TYPE, PROPERTY&gt;.GetValueCore"/>,
    /// если извлечь действие для свойства с точным параметром невозможно.
    /// </summary>
    [SkipTuning]
    class GetPropertyActionForChildClass<TYPE, PROPERTY> : IGetPropertyAction<TYPE, PROPERTY>
        , IExecutableAction<TYPE, PROPERTY>
    {
        private readonly IActionWrapper _wrapper;
        private IActionValidator _validator;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="GetPropertyActionForChildClass&lt;TYPE, PROPERTY&gt;"/>.
        /// </summary>
        public GetPropertyActionForChildClass(String propertyName) {
            // A type that carries ProxyAttribute itself (inherited attributes are not checked) is
            // replaced by its base type, so the property is looked up on the class the proxy
            // derives from.
            Type type = typeof(TYPE);
            if (type.GetCustomAttribute<ProxyAttribute>(false) != null)
                type = type.BaseType;
            // If no public or non-public instance property has this name, property is null and
            // reading DeclaringType below throws NullReferenceException.
            PropertyInfo property = type.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            
            // Формируем тип, описывающий действие, извлекаемое по умолчанию через IActionManager.
            Type genericActionType = typeof(ActionWrapper<>).MakeGenericType(
                // Тип объекта.
                typeof(TYPE),
                // Тип свойства.
                typeof(PROPERTY),
                // Тип, объявляющий свойство.
                property.DeclaringType);
            // ActionWrapper<> is nested in this generic class, so it takes TYPE and PROPERTY
            // before its own T, and T becomes the declaring class: for TYPE Derived and a property
            // declared on Base, the wrapper fetches IGetPropertyAction<Base, PROPERTY> by name.
            _wrapper = (IActionWrapper)Activator.CreateInstance(genericActionType, Type<IActionManager>.GetInstance(), propertyName);
            // The validator holds this instance and reaches the wrapper through it at validation
            // time.
            _validator = new ActionValidator(this);
        }

        PROPERTY IGetPropertyAction<TYPE, PROPERTY>.GetValueCore(TYPE owner) {
            return _wrapper.GetValueCore(owner);
        }
        PROPERTY IExecutableAction<TYPE, PROPERTY>.Execute(TYPE args) {
            return _wrapper.Execute(args);
        }
        /// <summary>
        /// Interceptors cannot be added or removed; both methods always throw.
        /// </summary>
        void IExecutableAction<TYPE, PROPERTY>.AddInterceptor(ActionInterceptor<TYPE, PROPERTY> interceptor, int priority) {
            throw new NotSupportedException();
        }
        void IExecutableAction<TYPE, PROPERTY>.RemoveInterceptor(ActionInterceptor<TYPE, PROPERTY> interceptor) {
            throw new NotSupportedException();
        }
        IActionValidator IAction.Validator {
            get { return _validator; }
        }
        string IObjectPropertyAction.PropertyName {
            get { return _wrapper.PropertyName; }
        }
        public IEnumerable<Attribute> PropertyAttributes {
            get { yield break; }
        }

        /// <summary>
        /// The action is resolved once, in the constructor; each call casts its object argument to
        /// T, throwing InvalidCastException for an object of another type.
        /// </summary>
        private class ActionWrapper<T> : IActionWrapper {
            private IGetPropertyAction<T, PROPERTY> _action;

            public ActionWrapper(IActionManager actionManager, String propertyName) {
                _action = actionManager.GetAction<IGetPropertyAction<T, PROPERTY>>(propertyName);
            }

            public PROPERTY Execute(object args) {
                return _action.Execute((T)args);
            }

            public PROPERTY GetValueCore(object owner) {
                return _action.GetValueCore((T)owner);
            }

            public IValidationResult Validate(object args, ExceptionAction exceptionAction) {
                return _action.Validator.Validate((T)args, exceptionAction);
            }

            public string PropertyName {
                get { return _action.PropertyName; }
            }
        }

        private class ActionValidator : IActionValidator {
            private GetPropertyActionForChildClass<TYPE, PROPERTY> action;

            public ActionValidator(GetPropertyActionForChildClass<TYPE, PROPERTY> action) {
                this.action = action;
            }

            /// <summary>
            /// Null arguments are rejected before they reach the wrapper; all others go to the
            /// validator of the declaring-class action.
            /// </summary>
            IValidationResult IActionValidator.Validate<ARGS>(ARGS args, ExceptionAction actionOnException) {
                if (args == null)
                    throw new NotSupportedException();
                return action._wrapper.Validate(args, actionOnException);
            }


            /// <summary>
            /// Only Validate is supported; the converter, the rule list and AddRule always throw.
            /// </summary>
            IExtentableArgumentConverter IActionValidator.ArgumentConverter {
                get { throw new NotSupportedException(); }
            }

            void IActionValidator.AddRule(Validation.IRule validationRule) {
                throw new NotSupportedException();
            }

            IEnumerable<Validation.IRule> IActionValidator.Rules {
                get { throw new NotSupportedException(); }
            }
        }

        /// <summary>
        /// Lets the outer class hold the wrapper without naming the declaring type, which is known
        /// only at run time.
        /// </summary>
        private interface IActionWrapper {
            String PropertyName {
                get;
            }
            PROPERTY Execute(Object args);
            PROPERTY GetValueCore(Object owner);
            IValidationResult Validate(Object args, ExceptionAction exceptionAction);
        }
    }
}

/*
 * Adapts an action whose ARGS describe a base or proxied type to the action registered for the
 * class that actually declares the named method. Static initialisation splits ARGS into the
 * instance type and the remaining parameter types. The constructor finds the method by name and
 * those parameter types, asks the subclass for a wrapper type closed over the method's declaring
 * type, and creates it with the IActionManager from Type<IActionManager>.GetInstance(). Execute,
 * ExecuteCore and validation all delegate to that wrapper, while interceptor and rule management
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Collections;
using SolmeTix.Validation;
using SolmeTix.Proxy;
using SolmeTix.Utils;
using System.Linq.Expressions;

namespace SolmeTix.Actions.CustomActions
{
    internal abstract class CustomActionForChildClass<ARGS, RESULT> : ICustomAction<ARGS, RESULT>
    {
        private readonly IActionWrapper _wrapper;
        private readonly string _name;
        private readonly IActionValidator _validator;

        /// <summary>
        /// Computed once per closed generic type; the method lookup in GetWrapper depends on both
        /// fields.
        /// </summary>
        private static readonly Type _instanceType = GetInstanceType();
        private static readonly Type[] _paramTypes = GetParamTypes();

        private static Type GetInstanceType()
        {
            // When ARGS is not an ITuple the whole ARGS is the instance and the method takes no
            // parameters; otherwise the first generic argument is the instance.
            if (!typeof(ITuple).IsAssignableFrom(typeof(ARGS)))
                return typeof(ARGS);

            return typeof(ARGS).GetGenericArguments()[0];
        }

        private static Type[] GetParamTypes()
        {
            // The first tuple slot is the instance, so only the later slots become parameter
            // types; e.g. Triple<Order, int, string> yields {int, string}.
            if (typeof(ARGS).Is(typeof(Pair<,>)))
            {
                var genericArguments = typeof(ARGS).GetGenericArguments(typeof(Pair<,>));
                return new Type[] { genericArguments[1] };
            }
            if (typeof(ARGS).Is(typeof(Triple<,,>)))
            {
                var genericArguments = typeof(ARGS).GetGenericArguments(typeof(Triple<,,>));
                return new Type[] { genericArguments[1], genericArguments[2] };
            }
            if (typeof(ARGS).Is(typeof(Quad<,,,>)))
            {
                var genericArguments = typeof(ARGS).GetGenericArguments(typeof(Quad<,,,>));
                return new Type[] { genericArguments[1], genericArguments[2], genericArguments[3] };
            }
            // Any other ARGS means the lookup targets a parameterless method.
            return Type.EmptyTypes;
        }

        public string Name
        {
            get { return _name; }
        }

        public CustomActionForChildClass(string name)
        {
            _name = name;
            // The wrapper must exist before any Execute or Validate call, because the validator
            // reads _wrapper on each call rather than copying it.
            _wrapper = GetWrapper();
            _validator = new ActionValidator(this);
        }

        public RESULT ExecuteCore(ARGS args)
        {
            return _wrapper.ExecuteCore(args);
        }

        public RESULT Execute(ARGS args)
        {
            return _wrapper.Execute(args);
        }

        private IActionWrapper GetWrapper()
        {
            Type instanceType = _instanceType;

            // A type marked with ProxyAttribute (declared on the type itself, since inherit is
            // false) is searched through its base type instead.
            if (instanceType.GetCustomAttribute<ProxyAttribute>(false) != null)
                instanceType = instanceType.BaseType;

            // Public and non-public instance methods are searched, and the parameter types must
            // match exactly; GetMethod returns null when nothing matches.
            MethodInfo method = instanceType.GetMethod(_name,
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, _paramTypes, null);

            // The declaring type, not the instance type, closes the wrapper, so a method inherited
            // from a base class resolves to that base class's action.
            Type wrapperType = GetWrapperType(method.DeclaringType);

            // The arguments (IActionManager, name) must match a constructor on the wrapper type
            // returned by GetWrapperType.
            return (IActionWrapper)Activator.CreateInstance(wrapperType, Type<IActionManager>.GetInstance(), _name);
        }

        public void AddInterceptor(ActionInterceptor<ARGS, RESULT> interceptor, int priority)
        {
            throw new NotSupportedException();
        }

        public void RemoveInterceptor(ActionInterceptor<ARGS, RESULT> interceptor)
        {
            throw new NotSupportedException();
        }

        public IActionValidator Validator
        {
            get { return _validator; }
        }

        /// <summary>
        /// Arguments travel as object because the wrapper's generic type is the declaring class,
        /// which differs from ARGS.
        /// </summary>
        protected interface IActionWrapper
        {
            RESULT ExecuteCore(object args);
            RESULT Execute(object args);
            IValidationResult Validate(object args, ExceptionAction exceptionAction);
        }

        /// <summary>
        /// Implementations return a closed wrapper type that derives from ActionWrapper and has an
        /// (IActionManager, string) constructor.
        /// </summary>
        protected abstract Type GetWrapperType(Type instanceType);

        protected abstract class ActionWrapper : IActionWrapper
        {
            protected IAction _action;

            public abstract RESULT ExecuteCore(object args);
            public abstract RESULT Execute(object args);
            public abstract IValidationResult Validate(object args, ExceptionAction exceptionAction);
            public ActionWrapper(IAction action)
            {
                _action = action;
            }
        }

        private class ActionValidator : IActionValidator
        {
            private CustomActionForChildClass<ARGS, RESULT> _action;

            public ActionValidator(CustomActionForChildClass<ARGS, RESULT> action)
            {
                _action = action;
            }

            IValidationResult IActionValidator.Validate<T>(T args, ExceptionAction actionOnException)
            {
                // A null argument is rejected; for a value-type T this check is always false.
                if (args == null)
                    throw new NotSupportedException();

                return _action._wrapper.Validate(args, actionOnException);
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

    /// <summary>
    /// Uses INSTANCE as ARGS, so the resolved method always has no parameters.
    /// </summary>
    [SkipTuning]
    internal class MethodCallActionForChildClass<INSTANCE, RESULT> : CustomActionForChildClass<INSTANCE, RESULT>, IMethodCallAction<INSTANCE, RESULT>
    {
        public MethodCallActionForChildClass(string name) : base(name) {}

        protected override Type GetWrapperType(Type instanceType)
        {
            // e.g. INSTANCE = IShape, RESULT = double and a method declared on Circle give
            // MethodCallActionWrapper<Circle> nested in MethodCallActionForChildClass<IShape,
            // double>.
            return typeof(MethodCallActionForChildClass<,>.MethodCallActionWrapper<>).MakeGenericType(typeof(INSTANCE), typeof(RESULT), instanceType);
        }

        protected class MethodCallActionWrapper<T> : ActionWrapper
        {
            private IMethodCallAction<T, RESULT> Action
            {
                get { return (IMethodCallAction<T, RESULT>)_action; }
            }

            /// <summary>
            /// The target action is fetched from the manager by name once, when the wrapper is
            /// created.
            /// </summary>
            public MethodCallActionWrapper(IActionManager actionManager, string name)
                : base(actionManager.GetAction<IMethodCallAction<T, RESULT>>(name))
            {}


            public override RESULT ExecuteCore(object instance)
            {
                // The cast throws InvalidCastException when the instance is not a T.
                return Action.ExecuteCore((T)instance);
            }

            public override RESULT Execute(object instance)
            {
                return Action.Execute((T)instance);
            }

            public override IValidationResult Validate(object instance, ExceptionAction exceptionAction)
            {
                return Action.Validator.Validate((T)instance, exceptionAction);
            }
        }
    }
}

/*
 * Supplies method-call actions for one method on TYPE and matches requests by method name. The
 * base class records the method's signature as parameter types followed by the return type. It
 * accepts extra-action requests whose type arguments are a type related to TYPE followed by
 * exactly that signature. Accepted requests are closed over the parent or child open action type
 * and instantiated with the method name. The five-argument subclass supplies those open types and
 * builds the direct action from a delegate.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel.Composition;
using SolmeTix.Actions;
using SolmeTix.Actions.PropertyAccess;

namespace SolmeTix.Actions.CustomActions
{
    internal abstract class MethodCallActionProvider<TYPE> : GenericActionProvider
    {
        protected readonly MethodInfo method;
        protected readonly Type[] parameters;
        protected readonly string name;

        protected abstract Type ChildActionDef { get; }
        protected abstract Type ParentActionDef { get; }

        public MethodCallActionProvider(MethodInfo method, string name)
        {
            this.method = method;
            this.name = name;
            // Signature types are stored with the return type last, and void becomes bool. For
            // example, int Foo(string, DateTime) gives [string, DateTime, int]. A static helper, as a
            // proxy hands over, takes the instance first; that parameter is left out.
            var methodParameters = method.GetParameters().Skip(method.IsStatic ? 1 : 0).ToArray();
            parameters = new Type[methodParameters.Length + 1];
            for (int i = 0; i < methodParameters.Length; i++)
                parameters[i] = methodParameters[i].ParameterType;
            parameters[methodParameters.Length] = method.ReturnType == typeof(void) ? typeof(bool) : method.ReturnType;
        }

        protected override bool IsExpectedKey(string key)
        {
            return name == key;
        }

        protected override bool IsExpectedExtraAction(Type[] args)
        {
            // args holds the object type followed by the signature, so it is one entry longer. For
            // example, parameters [string, DateTime, int] accept args such as [Derived, string,
            // DateTime, int].
            if (args.Length != parameters.Length + 1)
                return false;

            // The object type may be a subtype of TYPE or a base type or interface of it, as
            // judged by Is in either direction.
            if (!args[0].Is(typeof(TYPE)) && !typeof(TYPE).Is(args[0]))
                return false;

            // Signature types must match exactly; a subtype or base type of a parameter is
            // rejected.
            for (int i = 1; i < args.Length; i++)
                if (args[i] != parameters[i - 1])
                    return false;

            return IsValidMethodName(name, parameters, args[0]);
        }

        protected override Type GetExtraActionType(Type[] args)
        {
            // Interfaces and base types of TYPE always get ParentActionDef. Other concrete types get
            // ChildActionDef, other abstract types ParentActionDef only when the method itself is
            // abstract there.
            if (typeof(TYPE).Is(args[0]) || IsBaseMethod(name, parameters, args[0]))
                return ParentActionDef.MakeGenericType(args);
            else
                return ChildActionDef.MakeGenericType(args);
        }

        protected override IAction BuildExtraAction(Type actionType)
        {
            // The closed action type receives the method name as its only constructor argument.
            return (IAction)Activator.CreateInstance(actionType, new object[] { name });
        }

        private static bool IsBaseMethod(string methodName, Type[] paramTypes, Type objectType)
        {
            if (objectType.IsInterface)
                return true;

            if (!objectType.IsAbstract) return false;

            // The last entry of paramTypes is the return type, so it is dropped to form the
            // argument list for the lookup.
            var abstractMethodInfo = objectType.GetMethod(methodName,
                                             BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                                             null, paramTypes.Take(paramTypes.Length - 1).ToArray(), null);
            return abstractMethodInfo.IsAbstract;
        }

        static bool IsValidMethodName(string methodName, Type[] paramTypes, Type objectType)
        {
            var methodInfo = objectType.GetMethod(methodName,
                                             BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                                             null, paramTypes.Take(paramTypes.Length - 1).ToArray(), null);
            if (methodInfo != null) return true;

            // If no method with the exact signature is found, any interface method with the same
            // name is enough, whatever its parameters.
            var interfaceTypes = objectType.GetInterfaces();
            foreach (var interfaceType in interfaceTypes)
            {
                methodInfo = interfaceType.GetMethod(methodName,
                                             BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (methodInfo != null) return true;
            }

            return false;
        }

    }

    internal class MethodCallActionProvider<TYPE, ARG1, ARG2, ARG3, RESULT> : MethodCallActionProvider<TYPE>
    {
        private readonly Func<TYPE, ARG1, ARG2, ARG3, RESULT> _func;

        public MethodCallActionProvider(Func<TYPE, ARG1, ARG2, ARG3, RESULT> func, MethodInfo method, string name)
            : base(method, name)
        {
            _func = func;
        }

        protected override Type ChildActionDef
        {
            // This is an open generic with five slots, closed in GetExtraActionType by the request
            // arguments: object type, three argument types and result.
            get { return typeof(MethodCallActionForChildClass<, , , , >); }
        }

        protected override Type ExpectedType
        {
            get { return typeof(IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>); }
        }

        protected override IAction BuildAction()
        {
            // The direct action calls the delegate passed to the constructor and is named after
            // the method.
            return new MethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>(_func, name);
        }

        protected override Type ParentActionDef
        {
            get { return typeof(MethodCallActionForBaseClass<, , , , >); }
        }
    }
}

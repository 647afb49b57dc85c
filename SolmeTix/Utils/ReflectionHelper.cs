/*
 * Reflection utilities that resolve the properties, fields and methods named in lambda
 * expressions. They also collect a property's attributes along its override chain and its
 * interface declarations, and build cached factory delegates that call a type's constructor
 * through emitted IL. The expression helpers unwrap an optional Convert node around the member or
 * call. Attribute extraction starts from the property's accessor, walks base declarations through
 * GetParentDefinition and maps interfaces through GetInterfaceMap. Constructor factories live in a
 * static dictionary keyed by type and argument types, read under a read lock and filled under a
 * write lock after a second lookup.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Threading;
namespace SolmeTix.Utils
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ReflectionHelper
    {
        /// <summary>
        /// Casts the resolved member to PropertyInfo, so a lambda that names a field throws
        /// InvalidCastException.
        /// </summary>
        public static PropertyInfo GetProperty<TYPE, PROPERTY>(Expression<Func<TYPE, PROPERTY>> expression)
        {
            return (PropertyInfo)GetMemberInternal(expression);
        }

        /// <summary>
        /// Each member in the chain is cast to PropertyInfo, so a field anywhere in the chain fails
        /// when enumeration reaches it.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetChainOfProperties<TYPE, PROPERTY>(Expression<Func<TYPE, PROPERTY>> expression)
        {
            foreach (var item in GetChainOfMembers(expression))
                yield return (PropertyInfo)item;
        }

        public static MemberInfo GetMember<TYPE, MEMBER>(Expression<Func<TYPE, MEMBER>> expression)
        {
            return GetMemberInternal(expression);
        }

        /// <summary>
        /// A Convert node appears when a value-type member is boxed to an object result, as in x
        /// =&gt; (object)x.Count, and it is unwrapped to reach the member. Only the outermost
        /// member is returned, so x =&gt; x.A.B gives B.
        /// </summary>
        private static MemberInfo GetMemberInternal(LambdaExpression expression)
        {
            MemberExpression memberExpression = null;
            Guard.Null(() => expression);
            if (expression.Body.NodeType == ExpressionType.Convert)
            {
                var body = (UnaryExpression)expression.Body;
                memberExpression = body.Operand as MemberExpression;
            }
            if (expression.Body.NodeType == ExpressionType.MemberAccess)
            {
                memberExpression = expression.Body as MemberExpression;
            }

            if (memberExpression == null)
            {
                throw new ArgumentException("Not a member access", "member");
            }

            return memberExpression.Member;
        }

        /// <summary>
        /// Walks the body from the outside in, following each member's target expression until it
        /// reaches the lambda parameter, or null for a static member. It then yields the collected
        /// members in reverse: for x =&gt; x.A.B.C the list holds C, B, A and the output is A, B,
        /// C. Being an iterator, the Guard check and any ArgumentException run only when
        /// enumeration starts.
        /// </summary>
        public static IEnumerable<MemberInfo> GetChainOfMembers(LambdaExpression expression)
        {
            {
                Guard.Null(() => expression);

                var members = new List<MemberInfo>();
                var current = expression.Body;

                while(current != null && current is ParameterExpression == false)
                {
                    MemberExpression memberExpression = null;
                    // A Convert whose operand is not a member, such as a cast around another cast,
                    // is stepped through without recording anything.
                    if(current.NodeType == ExpressionType.Convert)
                    {
                        var convert = (UnaryExpression)current;
                        if(convert.Operand is MemberExpression)
                        {
                            memberExpression = convert.Operand as MemberExpression;
                        }
                        else
                        {
                            current = convert.Operand; // cast of transit property there are no sense on
                            continue;
                        }
                    }
                    if (current.NodeType == ExpressionType.MemberAccess)
                    {
                        memberExpression = current as MemberExpression;
                    }
                    if (memberExpression == null)
                    {
                        throw new ArgumentException("Not a member access", "member");
                    }
                    members.Add(memberExpression.Member);
                    // Moving to the member's target expression climbs one step toward the
                    // parameter.
                    current = memberExpression.Expression;
                }

                for (int i = members.Count - 1; i >= 0; i--)
                    yield return members[i];
            }
        }

        /// <summary>
        /// The GetMethod, GetActionMethod and GetFuncMethod overloads differ only in delegate
        /// shape. Each passes the lambda to GetMethodInternal, which returns the called method; for
        /// example, GetFuncMethod&lt;string, int, string&gt;((s, n) =&gt; s.Substring(n)) gives
        /// Substring(Int32).
        /// </summary>
        public static MethodInfo GetMethod<TYPE>(Expression<Func<TYPE, object>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetMethod<TYPE>(Expression<Action<TYPE>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetActionMethod<TYPE>(Expression<Action<TYPE>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetActionMethod<TYPE, ARG>(Expression<Action<TYPE, ARG>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetActionMethod<TYPE, ARG1, ARG2>(Expression<Action<TYPE, ARG1, ARG2>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetActionMethod<TYPE, ARG1, ARG2, ARG3>(Expression<Action<TYPE, ARG1, ARG2, ARG3>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetFuncMethod<TYPE, RESULT>(Expression<Func<TYPE, RESULT>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetFuncMethod<TYPE, ARG, RESULT>(Expression<Func<TYPE, ARG, RESULT>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetFuncMethod<TYPE, ARG1, ARG2, RESULT>(Expression<Func<TYPE, ARG1, ARG2, RESULT>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        public static MethodInfo GetFuncMethod<TYPE, ARG1, ARG2, ARG3, RESULT>(Expression<Func<TYPE, ARG1, ARG2, ARG3, RESULT>> methodExpression)
        {
            return GetMethodInternal(methodExpression);
        }

        /// <summary>
        /// Accepts a direct call or one wrapped in a single Convert, which the compiler adds when a
        /// value-returning call is boxed to object.
        /// </summary>
        private static MethodInfo GetMethodInternal(LambdaExpression expression)
        {
            MethodCallExpression methodExpression = null;
            Guard.Null(() => expression);
            if (expression.Body.NodeType == ExpressionType.Convert)
            {
                methodExpression = ((UnaryExpression)expression.Body).Operand as MethodCallExpression;
            }
            if (expression.Body.NodeType == ExpressionType.Call)
            {
                methodExpression = expression.Body as MethodCallExpression;
            }

            if (methodExpression == null)
            {
                throw new ArgumentException("Not a method call", "method");
            }

            return methodExpression.Method;
        }

        /// <summary>
        /// Combines sources in a fixed order: the property's own attributes, then base
        /// declarations, then interface declarations. Inherited and BaseAbstract exclude each other
        /// here, so when both flags are set only the Inherited walk runs. Each pair records an
        /// attribute together with the PropertyInfo it was found on.
        /// </summary>
        public static IEnumerable<Pair<ATTRIBUTE, PropertyInfo>> ExtractAttributes<ATTRIBUTE>(this PropertyInfo property, AttributeImplementation attributeImpl) where ATTRIBUTE : Attribute
        {
            List<Pair<ATTRIBUTE, PropertyInfo>> result = new List<Pair<ATTRIBUTE, PropertyInfo>>();

            if ((attributeImpl & AttributeImplementation.SelfAttributes) == AttributeImplementation.SelfAttributes)
                result.AddRange(ExtractSelfAttributes<ATTRIBUTE>(property));
            if ((attributeImpl & AttributeImplementation.Inherited) == AttributeImplementation.Inherited)
                result.AddRange(ExtractInheritedAttributes<ATTRIBUTE>(property));
            else if ((attributeImpl & AttributeImplementation.BaseAbstract) == AttributeImplementation.BaseAbstract)
                result.AddRange(ExtractBaseAbstractAttributes<ATTRIBUTE>(property));
            if ((attributeImpl & AttributeImplementation.InterfaceDeclared) == AttributeImplementation.InterfaceDeclared)
                result.AddRange(ExtractInterfaceDeclaredAttributes<ATTRIBUTE>(property));

            return result;
        }

        /// <summary>
        /// Passing inherit: false limits the lookup to attributes declared on this exact
        /// PropertyInfo. Walking the hierarchy is left to the callers.
        /// </summary>
        private static IEnumerable<Pair<ATTRIBUTE, PropertyInfo>> ExtractSelfAttributes<ATTRIBUTE>(PropertyInfo property) where ATTRIBUTE : Attribute
        {
            List<Pair<ATTRIBUTE, PropertyInfo>> result = new List<Pair<ATTRIBUTE, PropertyInfo>>();
            var attributes = property.GetCustomAttributes<ATTRIBUTE>(inherit: false);
            foreach (var attribute in attributes)
                result.Add(new Pair<ATTRIBUTE, PropertyInfo>(attribute, property));
            return result;
        }

        /// <summary>
        /// Prefers the getter and falls back to the setter, non-public ones included, so that one
        /// accessor stands for the property in override and interface lookups.
        /// </summary>
        private static MethodInfo GetPropertyMethod(PropertyInfo property)
        {
            MethodInfo accessor = property.GetGetMethod(nonPublic: true);
            if (accessor == null)
                accessor = property.GetSetMethod(nonPublic: true);
            MethodInfo baseMethod = accessor.GetBaseDefinition();
            // Method handles match the same method even when the two MethodInfo objects differ,
            // for instance by reflected type. Swapping in the base definition's object lets the
            // later == checks against GetBaseDefinition hold.
            if (accessor.MethodHandle == baseMethod.MethodHandle)
                accessor = baseMethod; // prevent BaseDef ot null

            return accessor;
        }

        // abstract attributes of abstract classes wich declared as virtual
        private static IEnumerable<Pair<ATTRIBUTE, PropertyInfo>> ExtractBaseAbstractAttributes<ATTRIBUTE>(PropertyInfo property) where ATTRIBUTE : Attribute
        {
            // Collects attributes from base declarations only while each parent accessor is
            // abstract, recursing upward. It stops at a property with no parent or at the first
            // non-abstract parent. For an abstract A.X, an abstract override B.X and a concrete
            // C.X, starting from C gives B.X's attributes and then A.X's.
            MethodInfo propertyMethod = GetPropertyMethod(property);

            // Extract base abstract property of abstract class
            var parentPropertyMethod = propertyMethod.GetParentDefinition();
            if (parentPropertyMethod == propertyMethod)
                return new Pair<ATTRIBUTE, PropertyInfo>[0];
            // The base property is found by name on the parent accessor's declaring type, with
            // non-public instance members included.
            var baseProperty = parentPropertyMethod.DeclaringType.GetProperty(
                property.Name,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (parentPropertyMethod.IsAbstract == false)
                return new Pair<ATTRIBUTE, PropertyInfo>[0];

            List<Pair<ATTRIBUTE, PropertyInfo>> result = new List<Pair<ATTRIBUTE, PropertyInfo>>();
            result.AddRange(ExtractSelfAttributes<ATTRIBUTE>(baseProperty));
            result.AddRange(ExtractBaseAbstractAttributes<ATTRIBUTE>(baseProperty));
            return result;
        }

        /// <summary>
        /// Mirrors the base-abstract walk: it recurses through parent declarations while they are
        /// not abstract, and stops at the first abstract one or at the top of the chain.
        /// </summary>
        private static IEnumerable<Pair<ATTRIBUTE, PropertyInfo>> ExtractInheritedAttributes<ATTRIBUTE>(PropertyInfo property) where ATTRIBUTE : Attribute
        {
            MethodInfo propertyMethod = GetPropertyMethod(property);

            // Extract non-abstract base property of parent class
            var parentPropertyMethod = propertyMethod.GetParentDefinition();
            if (parentPropertyMethod == propertyMethod || parentPropertyMethod.IsAbstract)
                return new Pair<ATTRIBUTE, PropertyInfo>[0];
            var baseProperty = parentPropertyMethod.DeclaringType.GetProperty(
                property.Name,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            List<Pair<ATTRIBUTE, PropertyInfo>> result = new List<Pair<ATTRIBUTE, PropertyInfo>>();
            result.AddRange(ExtractSelfAttributes<ATTRIBUTE>(baseProperty));
            result.AddRange(ExtractInheritedAttributes<ATTRIBUTE>(baseProperty));
            return result;
        }

        /// <summary>
        /// Finds the interface properties that this property's accessor implements and takes their
        /// own attributes. A property declared on an interface yields nothing.
        /// </summary>
        private static IEnumerable<Pair<ATTRIBUTE, PropertyInfo>> ExtractInterfaceDeclaredAttributes<ATTRIBUTE>(PropertyInfo property) where ATTRIBUTE : Attribute
        {
            List<Pair<ATTRIBUTE, PropertyInfo>> result = new List<Pair<ATTRIBUTE, PropertyInfo>>();

            if (property.DeclaringType.IsInterface)
                return result;

            MethodInfo propertyMethod = GetPropertyMethod(property);
            MethodInfo parentPropertyMethod = GetParentDefinition(propertyMethod);

            var properties = ExtractInterfaceMap(propertyMethod, property.Name);
            var parentProperties = ExtractInterfaceMap(parentPropertyMethod, property.Name);

            foreach (var item in properties)
            {
                // An interface property is skipped when a concrete parent accessor also implements
                // it, leaving that match to the base declaration. It is kept when the parent is
                // abstract or when there is no parent.
                if (parentProperties.Contains(item) == false || parentPropertyMethod.IsAbstract || propertyMethod == parentPropertyMethod)
                    result.AddRange(ExtractSelfAttributes<ATTRIBUTE>(item));
            }

            return result;
        }

        /// <summary>
        /// For each interface of the accessor's declaring type, the interface map pairs each
        /// interface method with its implementing method. Where the target is this accessor, the
        /// interface's property of the same name is added, so one accessor can yield several
        /// entries.
        /// </summary>
        private static IEnumerable<PropertyInfo> ExtractInterfaceMap(MethodInfo propertyMethod, string propertyName)
        {
            List<PropertyInfo> result = new List<PropertyInfo>();
            // search for matching interface properties
            var interfaces = propertyMethod.DeclaringType.GetInterfaces();
            foreach (var intf in interfaces)
            {
                var map = propertyMethod.DeclaringType.GetInterfaceMap(intf);
                for (int i = 0; i < map.InterfaceMethods.Length; i++)
                {
                    if (propertyMethod == map.TargetMethods[i])
                    {
                        var interfaceMethod = map.InterfaceMethods[i];
                        var interfaceProperty = interfaceMethod.DeclaringType.GetProperty(propertyName,
                                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                        result.Add(interfaceProperty);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the nearest base-class declaration of a virtual method, whereas
        /// GetBaseDefinition returns the first declaration in the hierarchy. A method that is not
        /// virtual, or that is its own base definition, is returned unchanged, as is one whose type
        /// has no base type.
        /// </summary>
        private static MethodInfo GetParentDefinition(this MethodInfo method)
        {
            var baseDefinition = method.GetBaseDefinition();
            if (baseDefinition == method || method.IsVirtual == false)
                return method;
            if (method.DeclaringType.BaseType == null)
                return method;
            var parameters = method.GetParameters();
            Type[] parameterTypes = new Type[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                parameterTypes[i] = parameters[i].ParameterType;
            // Searches by name and exact parameter types, first on the direct base type and then
            // on each further ancestor until a match is found. If none matches, the base
            // definition is returned.
            var type = method.DeclaringType.BaseType;
            MethodInfo parentMethod = method.DeclaringType.BaseType.GetMethod(method.Name,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                parameterTypes, null);
            while (parentMethod == null && type.BaseType != null)
            {
                type = type.BaseType;
                parentMethod = type.GetMethod(method.Name,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                    parameterTypes, null);
            }
            if (parentMethod == null)
                return baseDefinition;
            return parentMethod;
        }

        /// <summary>
        /// Caches one factory delegate per constructor signature; it is read and written only under
        /// _getCtorLock.
        /// </summary>
        private static readonly Dictionary<CtorDef, object> _ctors = new Dictionary<CtorDef, object>();

        /// <summary>
        /// Cache key made of a type and an ordered list of argument types.
        /// </summary>
        private sealed class CtorDef
        {
            private Type _type;
            private Type[] _argumentTypes;
            private int _hash;

            public CtorDef(Type type, params Type[] argumentTypes)
            {
                _type = type;
                _argumentTypes = argumentTypes;

                // The XOR hash ignores argument order, so (int, string) and (string, int) share a
                // hash. Equals compares the types element by element, so they remain distinct
                // keys.
                _hash = type.GetHashCode();
                foreach (var item in argumentTypes)
                    _hash ^= item.GetHashCode();
            }

            public override int GetHashCode()
            {
                return _hash;
            }

            public override bool Equals(object obj)
            {
                var def = obj as CtorDef;
                if (def == null)
                    return false;
                if (_type != def._type)
                    return false;

                int length = _argumentTypes.Length;
                if (length != def._argumentTypes.Length)
                    return false;

                for (int i = 0; i < length; i++)
                    if (_argumentTypes[i] != def._argumentTypes[i])
                        return false;

                return true;
            }
        }

        /// <summary>
        /// Returns, typed as object, a Func delegate that constructs the type from the given
        /// argument types. The delegate's parameters are exactly those types and its result is
        /// object; a null args array means no arguments.
        /// </summary>
        private static object GetConstructorCore(Type type, params Type[] args)
        {
            Guard.Null(() => type);

            if (args == null)
                args = Type.EmptyTypes;

            // Fast path: a cached factory is returned under the shared read lock.
            _getCtorLock.EnterReadLock();
            CtorDef ctorId = new CtorDef(type, args);
            try
            {
                object factory;
                if (_ctors.TryGetValue(ctorId, out factory))
                    return factory;
            }
            finally
            {
                _getCtorLock.ExitReadLock();
            }

            Guard.If(type.IsInterface, () => type);

            var ctor = type.GetConstructor(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                 null, args, null);

            Guard.If(ctor == null, () => type);


            // Chooses the open Func type by argument count, from zero to five; more arguments
            // throw NotSupportedException.
            Type funcType = typeof(Func<>);
            switch (args.Length)
            {
                case 0:
                    break;
                case 1:
                    funcType = typeof(Func<,>); break;
                case 2:
                    funcType = typeof(Func<,,>); break;
                case 3:
                    funcType = typeof(Func<,,,>); break;
                case 4:
                    funcType = typeof(Func<,,,,>); break;
                case 5:
                    funcType = typeof(Func<,,,,,>); break;
                default:
                    throw new NotSupportedException();
            }

            // Appends object as the result type, so args (int, string) produce Func<int, string,
            // object>, the shape the public GetConstructor overloads cast to.
            funcType = funcType.MakeGenericType(args.Concat(_defaultArgs).ToArray());

            _getCtorLock.EnterWriteLock();
            try
            {
                object factory;
                // Checked again under the write lock because another thread may have built and
                // stored the factory after the read lock was released.
                if (_ctors.TryGetValue(ctorId, out factory))
                    return factory;

                // The dynamic method is associated with the target type and skips visibility
                // checks, so the non-public constructors found above can be called.
                var dynamicMethod = new DynamicMethod("~New{0}".SetArguments(ctorCount++), typeof(object), args, type, true);
                var il = dynamicMethod.GetILGenerator();
                // Pushes each argument in order. The short opcodes cover the first four, and
                // Ldarg_S covers index 4, the only other index the arity check allows.
                for (int i = 0; i < args.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            il.Emit(OpCodes.Ldarg_0);
                            break;
                        case 1:
                            il.Emit(OpCodes.Ldarg_1);
                            break;
                        case 2:
                            il.Emit(OpCodes.Ldarg_2);
                            break;
                        case 3:
                            il.Emit(OpCodes.Ldarg_3);
                            break;
                        default: il.Emit(OpCodes.Ldarg_S, (byte)i); break;
                    }
                }
                il.Emit(OpCodes.Newobj, ctor);
                // The delegate returns object, so a value-type result is boxed.
                if (type.IsValueType)
                    il.Emit(OpCodes.Box, type);

                il.Emit(OpCodes.Ret);

                factory = dynamicMethod.CreateDelegate(funcType);
                _ctors.Add(ctorId, factory);

                return factory;
            }
            finally
            {
                _getCtorLock.ExitWriteLock();
            }
        }
        private static readonly ReaderWriterLockSlim _getCtorLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Incremented each time a factory is built, which happens under the write lock.
        /// </summary>
        private static volatile int ctorCount = 0;
        /// <summary>
        /// The result type appended to the argument types when the Func type is closed.
        /// </summary>
        private static readonly Type[] _defaultArgs = new[] { typeof(object) };
        /// <summary>
        /// Each overload passes its generic arguments as the constructor's parameter types and
        /// casts the cached delegate to the matching Func shape. The constructor must accept
        /// exactly those types.
        /// </summary>
        public static Func<object> GetConstructor(Type type)
        {
            return (Func<object>)GetConstructorCore(type, new Type[0]);
        }

        public static Func<ARG, object> GetConstructor<ARG>(Type type)
        {
            return (Func<ARG, object>)GetConstructorCore(type, new[] { typeof(ARG) });
        }

        public static Func<ARG1, ARG2, object> GetConstructor<ARG1, ARG2>(Type type)
        {
            return (Func<ARG1, ARG2, object>)GetConstructorCore(type, new[] { typeof(ARG1), typeof(ARG2) });
        }

        public static Func<ARG1, ARG2, ARG3, object> GetConstructor<ARG1, ARG2, ARG3>(Type type)
        {
            return (Func<ARG1, ARG2, ARG3, object>)GetConstructorCore(type, new[] { typeof(ARG1), typeof(ARG2), typeof(ARG3) });
        }

        public static Func<ARG1, ARG2, ARG3, ARG4, object> GetConstructor<ARG1, ARG2, ARG3, ARG4>(Type type)
        {
            return (Func<ARG1, ARG2, ARG3, ARG4, object>)GetConstructorCore(type, new[] { typeof(ARG1), typeof(ARG2), typeof(ARG3), typeof(ARG4) });
        }

        public static Func<ARG1, ARG2, ARG3, ARG4, ARG5, object> GetConstructor<ARG1, ARG2, ARG3, ARG4, ARG5>(Type type)
        {
            return (Func<ARG1, ARG2, ARG3, ARG4, ARG5, object>)GetConstructorCore(type, new[] { typeof(ARG1), typeof(ARG2), typeof(ARG3), typeof(ARG4), typeof(ARG5) });
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SolmeTix.Utils;

namespace System
{
    /// <summary>
    /// Hidden from IntelliSense only. Because the namespace is System, these extensions appear
    /// wherever System is imported.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TypeExtentions
    {
        /// <summary>
        /// Keyed by the (type, generic definition) pair. Entries are never removed, so each
        /// distinct pair stays cached for the life of the AppDomain.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, Type[]> _cacheForGetGenericArguments = new ConcurrentDictionary<Tuple<Type, Type>, Type[]>();
        /// <summary>
        /// Keyed by the (type, base type) pair. It holds the result of the public Is only, and only
        /// for non-null pairs.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, bool> _cacheForIs = new ConcurrentDictionary<Tuple<Type, Type>, bool>();

        /// <summary>
        /// Gets the first generic argument.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="genericBase">The generic base in definition form.</param>
        /// <returns>
        /// The generic argument or <c>null</c>.
        /// </returns>
        public static Type GetGenericArgument(this Type type, Type genericBase)
        {
            Type[] genricArguments = type.GetGenericArguments(genericBase);

            // Type.EmptyTypes comes back when nothing matches; that case becomes null here.
            if (genricArguments.Length < 1)
            {
                return null;
            }

            return genricArguments[0];
        }

        /// <summary>
        /// Gets the generic arguments.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="genericBase">The generic base.</param>
        /// <returns>
        /// The generic arguments.
        /// </returns>
        public static Type[] GetGenericArguments(this Type type, Type genericBase)
        {
            Guard.Null(() => type);
            // genericBase must be an open definition such as IEnumerable<>. A closed type such as
            // IEnumerable<int> is rejected.
            Guard.If(!genericBase.IsGenericTypeDefinition, () => genericBase);

            var key = new Tuple<Type, Type>(type, genericBase);
            return _cacheForGetGenericArguments.FindOrAdd(key, () =>
            {
                // The search order is the type itself, then every interface it implements
                // (including inherited ones), then its base classes, nearest first. The first
                // match wins. A type implementing both IEnumerable<int> and IEnumerable<string>
                // gets whichever GetInterfaces lists first.
                var types = new List<Type>();
                types.Add(type);
                types.AddRange(type.GetInterfaces());

                while (type.BaseType != null)
                {
                    type = type.BaseType;
                    types.Add(type);
                }

                foreach (var item in types)
                {
                    if (!item.IsGenericType)
                    {
                        continue;
                    }

                    // Covers a type that is itself the open definition: List<> against List<>
                    // yields List<>'s own parameter T.
                    if (item == genericBase)
                    {
                        return item.GetGenericArguments();
                    }

                    if (item.GetGenericTypeDefinition() == genericBase)
                    {
                        return item.GetGenericArguments();
                    }
                }

                return Type.EmptyTypes;
            });
        }

        /// <summary>
        /// Determines whether type is base of specified base type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="baseType">The base type.</param>
        /// <returns>
        ///   <c>true</c> if [is] [the specified base type]; otherwise, <c>false</c>.
        /// </returns>
        public static bool Is(this Type type, Type baseType)
        {
            // A null on either side yields false instead of throwing.
            if (type == null || baseType == null)
            {
                return false;
            }

            var key = new Tuple<Type, Type>(type, baseType);
            bool result;
            if (_cacheForIs.TryGetValue(key, out result))
            {
                return result;
            }

            result = type.InternalIs(baseType, null);
            // Losing a race is harmless, because every thread computes the same value for a key.
            _cacheForIs.TryAdd(key, result);
            return result;
        }

        /// <summary>
        /// Determines whether type is base of specified base type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="baseType">The base type.</param>
        /// <param name="currentParamType">Type of the current param.</param>
        /// <returns>
        ///   <c>true</c> if [is] [the specified base type]; otherwise, <c>false</c>.
        /// </returns>
        private static bool InternalIs(this Type type, Type baseType, Type currentParamType)
        {
            if (type == null || baseType == null)
            {
                return false;
            }

            if (type == baseType)
            {
                return true;
            }

            // A base that is a generic parameter is satisfied when the type meets all of its
            // constraints. An unconstrained T has none, so any type passes.
            if (baseType.IsGenericParameter)
            {
                return type.Is(baseType.GetGenericParameterConstraints(), currentParamType);
            }

            // A closed base type is plain assignability: List<int> is IEnumerable<int>.
            if (!baseType.ContainsGenericParameters)
            {
                return baseType.IsAssignableFrom(type);
            }

            if (baseType.IsInterface)
            {
                // Against an open definition, any closed form counts: List<int> is IEnumerable<>.
                if (baseType.IsGenericTypeDefinition)
                {
                    return type.GetGenericArguments(baseType).Length > 0;
                }

                // Partly open base such as IDictionary<string, T>: the type's arguments for that
                // definition are checked one by one. Dictionary<string, int> passes when int
                // satisfies T's constraints.
                var baseTypeDefinition = baseType.GetGenericTypeDefinition();
                var typeArguments = type.GetGenericArguments(baseTypeDefinition);
                if (typeArguments.Length == 0)
                {
                    return false;
                }

                var baseTypeArguments = baseType.GetGenericArguments();
                for (int i = 0; i < typeArguments.Length; i++)
                {
                    // An argument equal to currentParamType is skipped. On recursion,
                    // currentParamType becomes the argument being checked.
                    if (baseTypeArguments[i] != currentParamType && typeArguments[i].InternalIs(baseTypeArguments[i], baseTypeArguments[i]) == false)
                    {
                        return false;
                    }
                }

                return true;
            }

            // From here the base is a class, and an interface type can never derive from one.
            if (type.IsInterface)
            {
                return false;
            }

            var typeDefinition = baseType.GetGenericTypeDefinition();
            var current = type;
            // Walks the class chain up to, but not including, object. The first base built from
            // the same definition decides the result.
            while (current != typeof(Object))
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeDefinition)
                {
                    if (baseType.IsGenericTypeDefinition)
                    {
                        return true;
                    }

                    var arguments = current.GetGenericArguments();
                    var baseArguments = baseType.GetGenericArguments();
                    for (int i = 0; i < arguments.Length; i++)
                    {
                        if (baseArguments[i] != currentParamType && arguments[i].InternalIs(baseArguments[i], baseArguments[i]) == false)
                        {
                            return false;
                        }
                    }
                    return true;
                }

                current = current.BaseType;
            }

            return false;
        }

        /// <summary>
        /// Determines whether type is base of specified base types.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="baseTypes">The base types.</param>
        /// <param name="currentParamType">Type of the current param.</param>
        /// <returns>
        ///   <c>true</c> if [is] [the specified base types]; otherwise, <c>false</c>.
        /// </returns>
        private static bool Is(this Type type, Type[] baseTypes, Type currentParamType)
        {
            // When the type is itself a generic parameter, its constraints must equal the base's
            // constraints, with the same count and in the same order.
            if (type.IsGenericParameter)
            {
                var constraints = type.GetGenericParameterConstraints();
                if (constraints.Length != baseTypes.Length)
                {
                    return false;
                }
                for (int i = 0; i < baseTypes.Length; i++)
                {
                    if (constraints[i] != baseTypes[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            foreach (Type item in baseTypes)
            {
                if (!type.InternalIs(item, currentParamType))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified property is abstract.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>
        ///   <c>true</c> if the specified property is abstract; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAbstract(this PropertyInfo property)
        {
            Guard.Null(() => property);

            // A write-only property has no getter, so its setter decides. Non-public accessors are
            // included.
            if (property.CanRead)
            {
                return property.GetGetMethod(true).IsAbstract;
            }

            return property.GetSetMethod(true).IsAbstract;
        }

        /// <summary>
        /// Return list of interfaces sorted by inheritance.
        /// </summary>
        /// <returns>The sorted interfaces.</returns>
        public static Type[] GetSortedInterfaces(this Type type)
        {
            var result = type.GetInterfaces().ToList();

            // Derived interfaces sort before their bases, so IList<int> precedes ICollection<int>,
            // which precedes IEnumerable<int>. Unrelated interfaces are ordered by how many interfaces
            // they inherit, most first, then by name.
            result.Sort((x, y) =>
            {
                if (x == y)
                {
                    return 0;
                }

                if (x.Is(y))
                {
                    return -1;
                }

                if (y.Is(x))
                {
                    return 1;
                }

                int byDepth = y.GetInterfaces().Length.CompareTo(x.GetInterfaces().Length);
                return byDepth != 0 ? byDepth : x.ToString().CompareTo(y.ToString());
            });

            return result.ToArray();
        }

        /// <summary>
        /// Gets the property ex - non-base resolution.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="propertyName">Name of the property.</param>
        public static PropertyInfo GetPropertyEx(this Type type, string propertyName)
        {
            Guard.Null(() => type);
            Guard.Null(() => propertyName);

            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var properties = type.GetProperties(flags).Where(x => x.Name == propertyName).ToArray();

            if (properties.Length == 1)
            {
                return properties[0];
            }

            // Several matches arise when a derived class hides a property with new. Only the one
            // declared on type itself is returned, so a class that merely inherits both gets null.
            if (properties.Length > 0)
            {
                return properties.FirstOrDefault(x => x.DeclaringType == type);
            }

            // Interfaces do not report properties of their base interfaces through GetProperties,
            // so only interfaces search further. The first base interface declaring the name wins.
            if (!type.IsInterface)
            {
                return null;
            }

            var interfaces = type.GetInterfaces();
            foreach (var item in interfaces)
            {
                var prop = item.GetProperty(propertyName);
                if (prop != null)
                {
                    return prop;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the instance properties.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The properties</returns>
        public static PropertyInfo[] GetInstanceProperties(this Type type, string propertyName)
        {
            Guard.Null(() => type);
            Guard.Null(() => propertyName);

            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var properties = type.GetProperties(flags).Where(x => x.Name == propertyName).ToList();

            // For classes, every same-named instance property is returned, including hidden ones.
            if (!type.IsInterface)
            {
                return properties.ToArray();
            }

            // Interfaces add the matching property from each base interface, so the result may
            // hold several entries.
            var interfaces = type.GetInterfaces();
            foreach (var item in interfaces)
            {
                var prop = item.GetProperty(propertyName);
                if (prop != null)
                {
                    properties.Add(prop);
                }
            }

            return properties.ToArray();
        }
    }
}

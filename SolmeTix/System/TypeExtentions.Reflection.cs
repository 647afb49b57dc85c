using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SolmeTix.Utils;

namespace System
{
    /// <summary>
    /// Hidden from IntelliSense only; the methods stay callable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ReflectionExtentions
    {
        /// <summary>
        /// Gets the custom attribute.
        /// </summary>
        /// <typeparam name="ATTRIBUTE">The type of the TTM attribute.</typeparam>
        /// <param name="member">The member.</param>
        /// <param name="inherit">if set to <c>true</c> [inherit].</param>
        /// <returns>The attribute or default value.</returns>
        public static ATTRIBUTE GetCustomAttribute<ATTRIBUTE>(this MemberInfo member, bool inherit)
            where ATTRIBUTE : Attribute
        {
            Guard.Null(() => member);

            var list = member.GetCustomAttributes<ATTRIBUTE>(inherit);
            if (list.Length != 0)
            {
                // The first attribute found, or null when the member has none.
                return list[0];
            }

            return default(ATTRIBUTE);
        }

        /// <summary>
        /// Gets the custom attributes.
        /// </summary>
        /// <typeparam name="ATTRIBUTE">The type of the TTM attribute.</typeparam>
        /// <param name="member">The member.</param>
        /// <param name="inherit">if set to <c>true</c> [inherit].</param>
        /// <returns>The attributes.</returns>
        public static ATTRIBUTE[] GetCustomAttributes<ATTRIBUTE>(this MemberInfo member, bool inherit)
            where ATTRIBUTE : Attribute
        {
            Guard.Null(() => member);

            // The list is already filtered by ATTRIBUTE, so every cast succeeds. For properties
            // and events, the inherit flag has no effect in MemberInfo.GetCustomAttributes.
            var list = member.GetCustomAttributes(typeof(ATTRIBUTE), inherit);
            return list.Cast<ATTRIBUTE>().ToArray();
        }

        /// <summary>
        /// Creates the delegate.
        /// </summary>
        /// <typeparam name="T">The delegate type.</typeparam>
        /// <param name="method">The method.</param>
        /// <returns>The delegate representing the method.</returns>
        public static T CreateDelegate<T>(this MethodInfo method)
        {
            Guard.Null(() => method);

            // The detour through object is needed because a C# 4 type parameter cannot be
            // constrained to Delegate. With no target, an instance method becomes an open delegate
            // whose first parameter is the instance.
            return (T)(object)Delegate.CreateDelegate(typeof(T), method);
        }

        /// <summary>
        /// Gets property impl on type from an interface property.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="member">The member.</param>
        public static PropertyInfo GetInterfacePropertyImpl(this Type type, PropertyInfo member)
        {
            return (PropertyInfo)GetInterfaceMemberImpl(type, member);
        }

        /// <summary>
        /// Gets the interface property impl.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <param name="propertyName">Name of the property.</param>
        public static PropertyInfo GetInterfacePropertyImpl(this Type type, Type interfaceType, string propertyName)
        {
            Guard.Null(() => interfaceType);
            Guard.Null(() => propertyName);
            Guard.If(!(interfaceType.IsInterface), () => interfaceType);

            var property = interfaceType.GetProperty(propertyName);
            if (property == null)
            {
                // An interface's GetProperty does not see its base interfaces' properties, so
                // those are searched; the first one declaring the name wins.
                var types = interfaceType.GetInterfaces();

                foreach (var item in types)
                {
                    property = item.GetProperty(propertyName);
                    if (property != null)
                    {
                        break;
                    }
                }
            }

            Guard.Null(() => property);
            return (PropertyInfo)GetInterfaceMemberImpl(type, property);
        }

        /// <summary>
        /// Gets the interface method impl.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="member">The member.</param>
        public static MethodInfo GetInterfaceMethodImpl(this Type type, MethodInfo member)
        {
            return (MethodInfo)GetInterfaceMemberImpl(type, member);
        }

        private static MemberInfo GetInterfaceMemberImpl(this Type type, MemberInfo member)
        {
            Guard.Null(() => type);
            Guard.Null(() => member);
            Guard.If(!(member.DeclaringType.IsInterface), () => member);
            Guard.If(!(type.Is(member.DeclaringType)), () => member);
            Guard.If(!(member is MethodInfo) && !(member is PropertyInfo), () => member);

            // Requires that type actually implements the interface, which the guards above check.
            // InterfaceMethods[i] is implemented by TargetMethods[i].
            var mapping = type.GetInterfaceMap(member.DeclaringType);
            // A property is located through its getter, or through its setter when write-only.
            var mi = (member is MethodInfo) ? (MethodInfo)member : (((PropertyInfo)member).CanRead ? ((PropertyInfo)member).GetGetMethod(true) : ((PropertyInfo)member).GetSetMethod(true));

            for (var i = 0; i < mapping.InterfaceMethods.Length; i++)
            {
                if (mapping.InterfaceMethods[i] == mi)
                {
                    // Same reference only when a method was passed in, so the target method itself
                    // is the answer.
                    if (ReferenceEquals(mi, member))
                    {
                        return mapping.TargetMethods[i];
                    }

                    var method = mapping.TargetMethods[i];

                    foreach (var item in method.DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                    {
                        // Contains also matches explicit implementations, whose names carry the
                        // interface prefix, for example "IFoo.Bar" for Bar. The accessor token
                        // check then picks the exact property.
                        if (item.Name.Contains(member.Name))
                        {
                            if (item.CanRead && item.GetGetMethod(true).MetadataToken == method.MetadataToken)
                            {
                                return item;
                            }

                            if (item.CanWrite && item.GetSetMethod(true).MetadataToken == method.MetadataToken)
                            {
                                return item;
                            }
                        }
                    }
                }
            }

            // Reached when the interface map has no entry for the accessor or method, or when no
            // property on the implementing type owns the target accessor.
            throw new ArgumentException("Inavalid argument", "member");
        }
    }
}

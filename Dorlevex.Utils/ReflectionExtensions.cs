/*
 * Returns the first attribute of type T applied to a property, searching inherited ones by
 * default, or null when there is none.
 */
using System;
using System.Reflection;

namespace Dorlevex.Utils
{
    public static class ReflectionExtensions
    {
        public static T GetAttribute<T>(this PropertyInfo propertyInfo, bool inherit = true) where T : Attribute
        {
            Type t = typeof (T);
            var attributes = propertyInfo.GetCustomAttributes(t, inherit);
            if (attributes.Length > 0)
                return (T) attributes[0];

            return default(T);
        }
    }
}

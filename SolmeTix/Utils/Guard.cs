/*
 * Argument checks that throw ArgumentNullException or ArgumentException, most of them taking a
 * lambda that both yields the checked value and supplies the parameter name by reflection.
 */
using System;
using System.Reflection;
using SolmeTix;

namespace SolmeTix.Utils
{
    public static class Guard
    {
        /// <summary>
        /// Returns the name of the first instance field of the type declaring the lambda's method,
        /// and throws ArgumentException unless that type carries CompilerGeneratedAttribute exactly
        /// once.
        /// </summary>
        private static String ExtractArgumentName(Delegate expression)
        {
            var method = expression.Method;

            var fields = method.DeclaringType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var attributes = method.DeclaringType.GetCustomAttributes(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false);

            if (attributes.Length != 1)
            {
                throw new ArgumentException("Expected simple field reference");
            }

            return fields[0].Name;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void Null<T>(Func<T> argument)
        {
            // The name is looked up only on the failing path, so checks that pass do no
            // reflection.
            if (!ReferenceEquals(argument.Invoke(), null)) return;
            throw new ArgumentNullException(ExtractArgumentName(argument));
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void Null(Object argumentValue, String argumentName)
        {
            if (argumentValue == null) throw new ArgumentNullException(argumentName);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void NullOrEmpty(Func<String> argument)
        {
            String str = argument.Invoke();
            if (string.IsNullOrEmpty(str))
                throw new ArgumentException("Argument can not be null or empty", ExtractArgumentName(argument));
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void If<T>(Boolean condition, Func<T> argument)
        {
            // Throws when condition is true; the lambda is never invoked and serves only to name
            // the argument.
            if (!condition) return;
            throw new ArgumentException("Argument condition failed.", ExtractArgumentName(argument));
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void If<T>(Boolean condition, Func<T> argument, string message)
        {
            if (!condition) return;
            throw new ArgumentException(message, ExtractArgumentName(argument));
        }
    }
}

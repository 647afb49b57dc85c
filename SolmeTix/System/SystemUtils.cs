/*
 * Static helpers that check and cast entries of an untyped object[] argument list, either
 * reporting or defaulting on a mismatch, or throwing.
 */
using System;

namespace System
{
    public static class SystemUtils
    {
        static SystemUtils()
        {
        }
        
        /// <summary>
        /// A null element fails the is-test, so it yields false just like an element of another
        /// type. An index at or past the end also yields false.
        /// </summary>
        public static bool ArgsItemIs<T>(object[] args, int index)
        {
            if (args == null && index > -1) return false;

            if (args.Length <= index) return false;

            if (args[index] is T) return true;

            return false;
        }

        public static T CastOrDefault<T>(object[] args, int index)
        {
            if (ArgsItemIs<T>(args, index))
                return (T)args[index];
            return default(T);
        }

        public static T Cast<T>(object arg)
        {
            if (arg == null)
                throw new ArgumentNullException();
            if (arg is T)
                return (T)arg;
            throw new InvalidCastException();
        }

        /// <summary>
        /// An index at or past the end throws ArgumentOutOfRangeException. An element that is null
        /// or not a T throws InvalidCastException.
        /// </summary>
        public static T Cast<T>(object[] args, int index)
        {
            if (args == null && index > -1) { throw new ArgumentNullException(); }
            
            if (args.Length <= index) { throw new ArgumentOutOfRangeException(); }

            if (args[index] is T) return (T)args[index];

            throw new InvalidCastException();
        }

    }
}

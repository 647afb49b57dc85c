using System;
using SolmeTix;

namespace System
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class EnumExtentions
    {
        /// <summary>
        /// Determines whether the specified new value is contained.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerator">Enumerator.</param>
        /// <param name="newValue">New value.</param>
        /// <returns>
        /// 	<c>true</c> if the specified flags value has flag; otherwise, <c>false</c>.
        /// </returns>
        public static bool Contains<T>(this Enum enumerator, T newValue)
        {
            if (enumerator.GetType() != typeof(T))
                throw new InvalidCastException();

            // Only int-backed enums work: unboxing any other underlying type throws
            // InvalidCastException.
            var currentValue = (int)(object)enumerator;
            var newInt = (int)(object)newValue;

            // A zero newValue always returns true. For example, Read|Write with Write gives
            // (3&2)==2.
            return ((currentValue & newInt) == newInt);
        }

        /// <summary>
        /// Remove flag from enumerator.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerator">Flags value.</param>
        /// <param name="value">Value.</param>
        /// <returns></returns>
        public static T Remove<T>(this Enum enumerator, T value)
        {
            if (enumerator.GetType() != typeof(T))
                throw new InvalidCastException();

            var currentValue = (int)(object)enumerator;
            var newInt = (int)(object)value;

            // If not all bits of value are set, the input is returned unchanged. If they are, XOR
            // clears exactly those bits: 3 with 1 gives 2.
            if ((currentValue & newInt) != newInt)
                return (T)(object)currentValue;

            return (T)(object)(currentValue ^ newInt);
        }

        /// <summary>
        /// Add flag to the enumerator.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerator">Flags value.</param>
        /// <param name="value">Value.</param>
        /// <returns></returns>
        public static T Add<T>(this Enum enumerator, T value)
        {
            if (enumerator.GetType() != typeof(T))
                throw new InvalidCastException();

            var currentValue = (int)(object)enumerator;
            var newInt = (int)(object)value;
            // Bitwise OR, so adding a flag already present changes nothing: 1 with 3 gives 3.
            return (T)(object)(currentValue | newInt);
        }
    }
}

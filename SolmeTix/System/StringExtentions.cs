/*
 * String conveniences: current-culture formatting, a null-tolerant emptiness test and a ToString
 * that passes null through.
 */
using System;
using System.Globalization;
using SolmeTix;

namespace System
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class StringExtentions
    {
        /// <summary>
        /// SetArguments and FormatWith are identical; a placeholder index beyond args makes
        /// String.Format throw FormatException.
        /// </summary>
        public static string SetArguments(this string str, params object[] args)
        {
            return String.Format(CultureInfo.CurrentCulture, str, args);
        }

        public static string FormatWith(this string str, params object[] args)
        {
            return String.Format(CultureInfo.CurrentCulture, str, args);
        }

        /// <summary>
        /// As an extension it can be called on a null reference, and then returns true.
        /// </summary>
        public static bool IsNullOrEmpty(this string str)
        {
            return String.IsNullOrEmpty(str);
        }

        public static string ToStringSafe<T>(this T obj) where T : class
        {
            return ReferenceEquals(obj, null) ? null : obj.ToString();
        }
    }
}

/*
 * Capitalizes the first character using the current culture and returns an empty string for null
 * or empty input.
 */
using System;

namespace Dorlevex.Utils
{
    public static class StringExtensions
    {
        ///<summary>
        /// Делает первую букву слова прописной
        ///</summary>
        public static string ToUpperFirstLetter(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}

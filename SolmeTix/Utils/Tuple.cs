using System;
using System.Collections.Generic;

namespace SolmeTix.Utils
{
    /// <summary>
    /// Tuple helper.
    /// </summary>
    public static class Tuple
    {
        #region Add

        /// <summary>
        /// Adds a new tuple with the given values to the given collection.
        /// </summary>
        /// <typeparam name="T1">The type of the 1 type argument.</typeparam>
        /// <typeparam name="T2">The type of the 2 type argument.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        public static void Add<T1, T2>(this ICollection<Pair<T1, T2>> collection, T1 first, T2 second)
        {
            // Shorthand for collection.Add(Tuple.From(first, second)), so pairs can be added
            // without building a Pair first.
            collection.Add(Tuple.From(first, second));
        }

        /// <summary>
        /// Adds a new triple with the given values to the given collection.
        /// </summary>
        /// <typeparam name="T1">The type of the 1 type argument.</typeparam>
        /// <typeparam name="T2">The type of the 2 type argument.</typeparam>
        /// <typeparam name="T3">The type of the 3 type argument.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <param name="third">The third.</param>
        public static void Add<T1, T2, T3>(this ICollection<Triple<T1, T2, T3>> collection, T1 first, T2 second, T3 third)
        {
            // Shorthand for adding a Triple built from the three values.
            collection.Add(Tuple.From(first, second, third));
        }

        /// <summary>
        /// Adds a new quad with the given values to the given collection.
        /// </summary>
        /// <typeparam name="T1">The type of the 1 type argument.</typeparam>
        /// <typeparam name="T2">The type of the 2 type argument.</typeparam>
        /// <typeparam name="T3">The type of the 3 type argument.</typeparam>
        /// <typeparam name="T4">The type of the 4 type argument.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <param name="third">The third.</param>
        /// <param name="fourth">The fourth.</param>
        public static void Add<T1, T2, T3, T4>(this ICollection<Quad<T1, T2, T3, T4>> collection, T1 first, T2 second, T3 third, T4 fourth)
        {
            // Shorthand for adding a Quad built from the four values.
            collection.Add(Tuple.From(first, second, third, fourth));
        }

        #endregion

        #region Append

        /// <summary>
        /// Appends a new item to the given tuple.
        /// </summary>
        /// <typeparam name="T1">The type of the t1.</typeparam>
        /// <typeparam name="T2">The type of the t2.</typeparam>
        /// <typeparam name="T3">The type of the t3.</typeparam>
        /// <param name="tuple">The tuple.</param>
        /// <param name="item">The item.</param>
        /// <returns>
        /// The appended triple.
        /// </returns>
        public static Triple<T1, T2, T3> Append<T1, T2, T3>(this Pair<T1, T2> tuple, T3 item)
        {
            // Returns a new Triple and leaves the pair unchanged. A pair (1, "a") appended with
            // 2.5 gives the triple (1, "a", 2.5).
            return Tuple.From(tuple.Item1, tuple.Item2, item);
        }

        /// <summary>
        /// Appends a new item to the given tuple.
        /// </summary>
        /// <typeparam name="T1">The type of the t1.</typeparam>
        /// <typeparam name="T2">The type of the t2.</typeparam>
        /// <typeparam name="T3">The type of the t3.</typeparam>
        /// <typeparam name="T4">The type of the t4.</typeparam>
        /// <param name="tuple">The tuple.</param>
        /// <param name="item">The item.</param>
        /// <returns>
        /// The appended quad.
        /// </returns>
        public static Quad<T1, T2, T3, T4> Append<T1, T2, T3, T4>(this Triple<T1, T2, T3> tuple, T4 item)
        {
            // Returns a new Quad with item in the last position. The triple (1, "a", 2.5) appended
            // with true gives (1, "a", 2.5, true).
            return Tuple.From(tuple.Item1, tuple.Item2, tuple.Item3, item);
        }

        #endregion

        #region From

        /// <summary>
        /// Creates a pair with the specified values.
        /// </summary>
        /// <typeparam name="T1">The type of the 1 type argument.</typeparam>
        /// <typeparam name="T2">The type of the 2 type argument.</typeparam>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <returns>The pair.</returns>
        public static Pair<T1, T2> From<T1, T2>(T1 first, T2 second)
        {
            // The type arguments are inferred from the values, so Tuple.From(1, "a") gives a
            // Pair<int, string>.
            return new Pair<T1, T2>(first, second);
        }

        /// <summary>
        /// Creates a triple with the specified values.
        /// </summary>
        /// <typeparam name="T1">The type of the 1 type argument.</typeparam>
        /// <typeparam name="T2">The type of the 2 type argument.</typeparam>
        /// <typeparam name="T3">The type of the 3 type argument.</typeparam>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <param name="third">The third value.</param>
        /// <returns>The triple.</returns>
        public static Triple<T1, T2, T3> From<T1, T2, T3>(T1 first, T2 second, T3 third)
        {
            // Inference works the same way: Tuple.From(1, "a", 2.5) gives a Triple<int, string,
            // double>.
            return new Triple<T1, T2, T3>(first, second, third);
        }

        /// <summary>
        /// Creates a quad with the specified values.
        /// </summary>
        /// <typeparam name="T1">The type of the 1 type argument.</typeparam>
        /// <typeparam name="T2">The type of the 2 type argument.</typeparam>
        /// <typeparam name="T3">The type of the 3 type argument.</typeparam>
        /// <typeparam name="T4">The type of the 4 type argument.</typeparam>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <param name="third">The third value.</param>
        /// <param name="fourth">The fourth value.</param>
        /// <returns>The quad.</returns>
        public static Quad<T1, T2, T3, T4> From<T1, T2, T3, T4>(T1 first, T2 second, T3 third, T4 fourth)
        {
            // The Add and Append helpers above create their quads through this method.
            return new Quad<T1, T2, T3, T4>(first, second, third, fourth);
        }

        #endregion
    }
}

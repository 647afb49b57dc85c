/*
 * LINQ-style helpers that treat a null sequence as empty: an eager ForEach, deferred Append and
 * Prepend, IsEmpty, and dependency ordering handed to an IDependencySolver reached through
 * _dependencySolver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolmeTix.Utils;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class EnumerableExtentionMethods
    {
        #region ForEach

        public static IEnumerable<ITEM> ForEach<ITEM>(this IEnumerable<ITEM> collection, Action<ITEM> action)
        {
            // Only the action is checked; the collection may be null. The input sequence is
            // returned unchanged, so a lazy source is enumerated again by whoever consumes the
            // result.
            Guard.Null(() => action);
            if (collection != null)
                foreach (var item in collection)
                    action(item);

            return collection;
        }

        #endregion

        #region Append

        public static IEnumerable<ITEM> Append<ITEM>(this IEnumerable<ITEM> collection, ITEM item)
        {
            // This is an iterator method, so nothing runs until the result is enumerated. A null
            // collection yields only item.
            if (collection != null)
                foreach (var subItem in collection)
                    yield return subItem;

            yield return item;
        }

        #endregion

        #region Prepend

        public static IEnumerable<ITEM> Prepend<ITEM>(this IEnumerable<ITEM> collection, ITEM item)
        {
            yield return item;

            if (collection != null)
                foreach (var subItem in collection)
                    yield return subItem;
        }

        #endregion

        #region IsEmpty

        public static bool IsEmpty<ITEM>(this IEnumerable<ITEM> collection)
        {
            // Any stops at the first element, so only one item of a lazy source is pulled.
            return collection == null || !collection.Any();
        }

        #endregion

        #region DependencySolver

        private static readonly SystemService<IDependencySolver> _dependencySolver =
            new SystemService<IDependencySolver>();

        public static IEnumerable<ITEM> SolveDependencies<ITEM>(this IEnumerable<ITEM> items)
        {
            // Items that implement IDependencyOrdered are named by their Name, and all others by
            // their runtime type's full name. Two such items of the same type therefore share a
            // name.
            return _dependencySolver.Value.Solve(items, x => x is IDependencyOrdered
                ? ((IDependencyOrdered) x).Name
                : x.GetType().FullName);
        }

        public static IEnumerable<ITEM> SolveDependencies<ITEM>(this IEnumerable<ITEM> items,
            Func<ITEM, string> getItemName)
        {
            return _dependencySolver.Value.Solve(items, getItemName);
        }

        #endregion
    }
}

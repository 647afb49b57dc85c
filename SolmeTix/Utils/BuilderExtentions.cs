/*
 * Extension methods run an IBuilder's build chain, which GetBuildChain returns for a type and the
 * given args. The Build methods ask parts to create a value from a null object and return either
 * the first result or every result. The Process methods pass an existing object through the parts
 * whose CanBuild accepts it, feeding each Build output into the next accepted part, and return
 * nothing. The order of parts comes from GetBuildChain, and these methods only walk it.
 */
using System;
using System.Collections.Generic;
using SolmeTix;

namespace SolmeTix.Utils
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class BuilderExtentions
    {
        /// <summary>
        /// Returns the result from the first part in the chain that accepts a null object. If none
        /// accepts, it returns default(RESULT).
        /// </summary>
        public static RESULT BuildOneOrDefault<RESULT>(this IBuilder builder, params object[] args)
        {
            Guard.Null(() => builder);

            IEnumerable<IBuildPartOld> buildChain = builder.GetBuildChain(typeof (RESULT), args);
            // Parts are tried in chain order, and once one accepts, the later parts are never
            // asked.
            foreach (var part in buildChain)
            {
                if (part.CanBuild(null, args))
                {
                    return (RESULT)part.Build(null, args);
                }
            }
            return default(RESULT);
        }

        public static void ProcessAll<OBJECT>(this IBuilder builder, OBJECT obj, params object[] args)
        {
            Guard.Null(() => builder);

            // The chain is chosen by the static type OBJECT, not by obj's runtime type, which is
            // where ProcessOne differs.
            IEnumerable<IBuildPartOld> buildChain = builder.GetBuildChain(typeof(OBJECT), args);
            object current = obj;
            foreach (var part in buildChain)
            {
                // CanBuild always sees the original obj, while Build receives the output of the
                // previous step. The final result is discarded.
                if (part.CanBuild(obj, args))
                {
                    current = part.Build(current, args);
                }
            }
        }

        public static void ProcessOne(this IBuilder builder, object obj, params object[] args)
        {
            Guard.Null(() => builder);
            Guard.Null(() => obj);

            // Here the chain follows the runtime type, so a derived object can reach parts that
            // ProcessAll<OBJECT> would not select.
            IEnumerable<IBuildPartOld> buildChain = builder.GetBuildChain(obj.GetType(), args);
            object current = obj;
            foreach (var part in buildChain)
            {
                if (part.CanBuild(obj, args))
                {
                    current = part.Build(current, args);
                    // Only the first accepting part runs.
                    break;
                }
            }
        }

        public static void ProcessAll(this IBuilder builder, Type resolvingType, object obj, params object[] args)
        {
            Guard.Null(()=> builder);
            Guard.Null(() => resolvingType);
            Guard.Null(() => obj);
            // obj must be of resolvingType or derived from it; otherwise this throws
            // ArgumentException naming obj.
            Guard.If(!obj.GetType().Is(resolvingType), () => obj);

            IEnumerable<IBuildPartOld> buildChain = builder.GetBuildChain(resolvingType, args);
            object current = obj;
            foreach (var part in buildChain)
            {
                if (part.CanBuild(obj, args))
                {
                    current = part.Build(current, args);
                }
            }
        }

       
        public static IEnumerable<RESULT> BuildAll<RESULT>(this IBuilder builder, params object[] args)
        {
            // Because this is an iterator, the null check and GetBuildChain run only when
            // enumeration starts, not at the call, and each new enumeration repeats them.
            Guard.Null(() => builder);

            IEnumerable<IBuildPartOld> buildChain = builder.GetBuildChain(typeof(RESULT), args);
            foreach (var part in buildChain)
            {
                if (part.CanBuild(null, args))
                {
                    yield return (RESULT)part.Build(null, args);
                }
            }
        }
    }
}

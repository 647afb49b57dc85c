/*
 * Adapts a function over Pair<T1, T2> into an IArgumentConverter that accepts any Pair whose item
 * types are assignable to T1 and T2, as long as the function's result is assignable to the
 * requested TO. Validity and the helper that re-wraps the pair are worked out by reflection once
 * per FROM/TO combination, inside a nested static generic class that caches them in static fields.
 * When FROM is exactly Pair<T1, T2> the argument passes through by cast; otherwise a new Pair<T1,
 * T2> is built from its items. Three subclasses fix the function to the pair itself, its first
 * item or its second item.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions {

    internal class PairConverter<A1, A2, FROM, F1, F2> : IPairConverter<A1, A2, FROM>
        where FROM : Pair<F1, F2>
        where F1 : A1
        where F2 : A2 {
        private readonly bool needConvert;

        public PairConverter() {
            // This is exact type equality. A Pair<A1, A2> needs no copy, but a Pair<string, int>
            // used as a Pair<object, int> must be rebuilt, because generic classes are not
            // covariant.
            needConvert = typeof(Pair<A1, A2>) != typeof(FROM);
        }

        public Pair<A1, A2> Convert(FROM args) {
            if (needConvert) {
                return new Pair<A1, A2>(args.Item1, args.Item2);
            }
            else {
                return (Pair<A1, A2>)(object)args;
            }
        }
    }

    public class FromPairConverter<T1, T2, RESULT> : IArgumentConverter {
        private Func<Pair<T1, T2>, RESULT> convert;

        public FromPairConverter(Func<Pair<T1, T2>, RESULT> convert) {
            Guard.Null(() => convert);
            this.convert = convert;
        }

        #region IArgumentsConverter Members

        bool IArgumentConverter.TryConvert<FROM, TO>(FROM args, out TO result) {
            if (!Converter<FROM, TO>.IsValidArguments) {
                result = default(TO);
                return false;
            }
            // The cast through object lets the generic RESULT be returned as TO. The validity
            // check above has already confirmed that TO is assignable from RESULT.
            result = (TO)(object)convert(Converter<FROM, TO>.PairConverter.Convert(args));
            return true;
        }

        #endregion

        private static class Converter<FROM, TO> {

            private static bool IsValidArgs() {
                Type fromType = typeof(FROM);
                // FROM must pass the Is check against the open Pair<,> type before its generic
                // arguments are read as the two item types.
                if (!fromType.Is(typeof(Pair<,>))) {
                    return false;
                }
                Type[] parametrTypes = typeof(FROM).GetGenericArguments();
                if (!typeof(T1).IsAssignableFrom(parametrTypes[0])) {
                    return false;
                }
                if (!typeof(T2).IsAssignableFrom(parametrTypes[1])) {
                    return false;
                }
                if (!typeof(TO).IsAssignableFrom(typeof(RESULT))) {
                    return false;
                }
                return true;
            }

            private static IPairConverter<T1, T2, FROM> GetPairConverter() {
                if (!IsValidArgs()) {
                    return null;
                }
                Type[] parametrTypes = typeof(FROM).GetGenericArguments();
                // PairConverter is closed at runtime because F1 and F2 are only known from FROM's
                // generic arguments, e.g. FROM = Pair<string, int> with T1 = object gives
                // PairConverter<object, T2, Pair<string, int>, string, int>.
                Type converterType = typeof(PairConverter<,,,,>).MakeGenericType(typeof(T1), typeof(T2), typeof(FROM), parametrTypes[0], parametrTypes[1]);
                return (IPairConverter<T1, T2, FROM>)Activator.CreateInstance(converterType);
            }

            /// <summary>
            /// Static initialisers run once per closed Converter&lt;FROM, TO&gt;, so the reflection
            /// happens on the first use of each type pair. PairConverter is null for invalid
            /// arguments, and TryConvert tests IsValidArguments before it touches PairConverter.
            /// </summary>
            public static readonly bool IsValidArguments = IsValidArgs();

            public static readonly IPairConverter<T1, T2, FROM> PairConverter = GetPairConverter();
        }
    }

    /// <summary>
    /// The identity function makes the result the Pair&lt;T1, T2&gt; passed to the function.
    /// </summary>
    public class FromPairToPairConverter<T1, T2> : FromPairConverter<T1, T2, Pair<T1, T2>> {
        private static Pair<T1, T2> Convert(Pair<T1, T2> pair) {
            return pair;
        }

        public FromPairToPairConverter()
            : base(Convert) {
        }
    }

    /// <summary>
    /// Yields only the first item of the pair.
    /// </summary>
    public class FromPairToType1Converter<T1, T2> : FromPairConverter<T1, T2, T1> {
        private static T1 Convert(Pair<T1, T2> pair) {
            return pair.Item1;
        }

        public FromPairToType1Converter()
            : base(Convert) {
        }
    }

    /// <summary>
    /// Yields only the second item of the pair.
    /// </summary>
    public class FromPairToType2Converter<T1, T2> : FromPairConverter<T1, T2, T2> {
        private static T2 Convert(Pair<T1, T2> pair) {
            return pair.Item2;
        }

        public FromPairToType2Converter()
            : base(Convert) {
        }
    }
}

/*
 * Wraps a FROM-to-TO delegate so callers can attempt conversion between any type pair. TryConvert
 * runs the delegate only when X is assignable to FROM and TO is assignable to Y, and the nested
 * static class computes that test once per X,Y pair.
 */
namespace SolmeTix.Actions {
    using System;


    public class ArgumentConverter<FROM, TO> : IArgumentConverter {
        private Func<FROM, TO> convert;

        public ArgumentConverter(Func<FROM, TO> convert) {
            this.convert = convert;
        }

        public bool TryConvert<X, Y>(X args, out Y result) {
            if (ArgumentsTypeChecker<X, Y>.IsValidArguments) {
                result = (Y)(object)this.convert((FROM)(object)args);
                return true;
            }
            else {
                result = default(Y);
                return false;
            }
        }

        static Type fromType = typeof(FROM);
        static Type toType = typeof(TO);

        static class ArgumentsTypeChecker<X, Y> {
            public readonly static bool IsValidArguments =
                fromType.IsAssignableFrom(typeof(X)) &&
                typeof(Y).IsAssignableFrom(toType);
        }
    }
}

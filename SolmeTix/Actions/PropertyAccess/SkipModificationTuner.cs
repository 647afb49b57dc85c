/*
 * Adds a setter interceptor to every tuned property. The interceptor reads the current value
 * through a lazily loaded getter and, when that value equals the incoming one, returns false
 * without calling the inner setter. The equality test is chosen once per PROPERTY type and stored
 * in a static delegate.
 */
namespace SolmeTix.Actions.PropertyAccess {
    using System;
    using System.ComponentModel.Composition;
    using System.Reflection.Emit;


    public class SkipModificationTuner<TYPE, PROPERTY> : SetPropertyActionTuner<TYPE, PROPERTY> {
        protected override void Tune(ISetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager) {
            var interceptor = this.CreateInterceptor(action.PropertyName, actionManager);
            action.AddInterceptor(interceptor, priority: Constants.InterceptorsPriority.SkipModificationsPriority);
        }

        private ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> CreateInterceptor(
            string propertyName,
            IActionManager actionManager) {
            var getter = new GetterLoader<TYPE, PROPERTY>(propertyName, actionManager);
            return new ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool>((args, inner) => {
                var oldValue = getter.GetValue(args.Owner);
                if (CanSkipAssignement(oldValue, args.Value)) {
                    // false reports that no assignment took place.
                    return false;
                }
                return inner(args);
            });
        }


        private static Func<PROPERTY, PROPERTY, bool> CreateCanSkipAssignementMethodDelegate() {
            // For int, v1.Equals(v2) compares directly. For string, a null old value matches only
            // a null new value. Types without IEquatable<PROPERTY> fall back to Object.Equals.
            if (typeof(IEquatable<PROPERTY>).IsAssignableFrom(typeof(PROPERTY))) {
                if (typeof(PROPERTY).IsValueType) {
                    return (v1, v2) => v1.Equals(v2);
                }
                else {
                    return (v1, v2) => v1 != null ? ((IEquatable<PROPERTY>)v1).Equals(v2) : v2 == null;
                }
            }
            else {
                return (v1, v2) => Object.Equals(v1, v2);
            }
        }

        private static Func<PROPERTY, PROPERTY, bool> CanSkipAssignement =
            CreateCanSkipAssignementMethodDelegate();
    }
}

/*
 * Tuners that adjust set-property actions. The notification tuner wraps the setter in an
 * interceptor that raises the owner's property-changing notification and then runs the inner set.
 * It then raises property-changed and returns the inner result unchanged.
 */
using SolmeTix.Aspects;

namespace SolmeTix.Actions.PropertyAccess
{
    public abstract class SetPropertyActionTuner<ENTITY, PROPERTY> : ActionTuner<ISetPropertyAction<ENTITY, PROPERTY>>
    {
        protected SetPropertyActionTuner()
        {
        }
    }

    public class NotificationTuner<TYPE, PROPERTY> : SetPropertyActionTuner<TYPE, PROPERTY> where TYPE : INotifyPropertyChangingExtended, INotifyPropertyChangedExtended
    {
        #region implemented abstract members of SetPropertyActionTuner

        protected override void Tune(ISetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
        {
            // The name is read once at tuning time and captured by the lambda, so every
            // intercepted call reports this action's property name.
            string propertyName = action.PropertyName;

            action.AddInterceptor(new ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool>((args, innerAction) =>
            {
                var owner = args.Owner;

                owner.OnPropertyChanging(propertyName);
                // The changed notification is raised only if this call returns; an exception from
                // the inner set skips it.
                var setPropertyResult = innerAction(args);
                owner.OnPropertyChanged(propertyName);

                // NotificationPriority is the interceptor's ordering value among other interceptors on this
                // action.
                return setPropertyResult;
            }), Constants.InterceptorsPriority.NotificationPriority);
        }

        #endregion
    }
}

/*
 * Adds an association-sync step to set-property actions on properties that are a reference
 * association end. Tune filters for the concrete SetPropertyAction and for qualifying properties,
 * then registers an interceptor at the sync-association priority. The interceptor reads the
 * current value, skips unchanged values, runs the inner setter, and then moves the owner from the
 * previous value's end to the new value's end through the synchronizer.
 */
using System;

using System.Reflection;

using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Actions.Collections;

namespace SolmeTix.Actions.Associations
{
    public class SyncAssociationSetPropertyTuner<TYPE, PROPERTY> :
        SetPropertyActionTuner<TYPE, PROPERTY>
        where TYPE : class
    {
        IAssociationManager associationManager = ServiceLocator.Current.GetInstance<IAssociationManager>();

        bool CanDecorate(PropertyInfo property)
        {
            return associationManager.IsReferenceAssociationEnd(property);
        }

        protected override void Tune(ISetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
        {
            var setAction = action as SetPropertyAction<TYPE, PROPERTY>;
            if (setAction == null) return;
            var property = setAction.Property;
            if (!CanDecorate(property)) return;
            var interceptor = CreateInterceptor(property, actionManager);
            action.AddInterceptor(interceptor, priority: Constants.InterceptorsPriority.SyncAssociationPriority);
        }

        ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> CreateInterceptor(PropertyInfo property, IActionManager actionManager)
        {
            // Creating the loader resolves no get action yet; the lookup by property name happens
            // on the first read.
            var getter = new GetterLoader(property.Name, actionManager);
            var syncronizer = associationManager.GetAssociatedSyncronizer(property, actionManager);
            return new ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool>((args, inner) =>
            {
                // The previous value must be read before inner runs, because after the set the
                // getter would return the new value and the synchronizer could not detach the old
                // end.
                var prevValue = getter.GetValue(args.Owner);
                // object.Equals accepts nulls. For example, setting null over null, or the same
                // reference again, returns false and skips both the inner set and the
                // synchronizer.
                if (Equals(prevValue, args.Value)) return false;
                if (!inner(args)) return false;
                // Remove comes before Add, so the owner is detached from the old value before
                // being attached to the new one.
                syncronizer.Remove(prevValue, args.Owner);
                syncronizer.Add(args.Value, args.Owner);
                return true;
            });
        }

        /// <summary>
        /// A self-replacing delegate. The first call looks up the get-property action by name and
        /// overwrites GetValue with that action's GetValueCore, then calls it. Later calls go
        /// straight to GetValueCore with no lookup.
        /// </summary>
        private class GetterLoader
        {
            string propertyName;

            public Func<TYPE, PROPERTY> GetValue;
            
            public GetterLoader(string propertyName, IActionManager actionManager)
            {
                this.propertyName = propertyName;
                this.GetValue = (owner) =>
                {
                    var action1 = actionManager.GetAction<IGetPropertyAction<TYPE, PROPERTY>>(propertyName);
                    GetValue = action1.GetValueCore;
                    return this.GetValue(owner);
                };
            }
        }
    }
}

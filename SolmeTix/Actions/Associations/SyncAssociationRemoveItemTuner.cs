/*
 * Adds an association-sync step to remove-item actions whose collection property is one end of a
 * collection association. Tune accepts only the concrete RemoveCollectionItemAction and only
 * properties the association manager reports as collection association ends. It registers an
 * interceptor at the sync-association priority. That interceptor runs the inner removal first and
 * only then passes the item and owner to the association's synchronizer.
 */
using System;

using System.Reflection;

using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Actions.Collections;

namespace SolmeTix.Actions.Associations
{
    public class SyncAssociationRemoveItemTuner<ENTITY, ITEM> :
        RemoveItemActionTuner<ENTITY, ITEM>
        where ENTITY : class
    {
        /// <summary>
        /// Resolved once per tuner instance when the instance is constructed, and shared by
        /// CanDecorate and CreateInterceptor.
        /// </summary>
        IAssociationManager _associationManager = Type<IAssociationManager>.GetInstance();

        bool CanDecorate(PropertyInfo property)
        {
            return _associationManager.IsCollectionAssociationEnd(property);
        }

        protected override void Tune(IRemoveCollectionItemAction<ENTITY, ITEM> action, IActionManager actionManager)
        {
            var removeAction = action as RemoveCollectionItemAction<ENTITY, ITEM>;
            if (removeAction == null) return;
            var property = removeAction.Property;
            if (!CanDecorate(property)) return;
            var interceptor = CreateInterceptor(property, actionManager);
            action.AddInterceptor(interceptor, priority: Constants.InterceptorsPriority.SyncAssociationPriority);
        }

        ActionInterceptor<ChangeCollectionActionArgs<ENTITY, ITEM>, bool> CreateInterceptor(PropertyInfo property, IActionManager actionManager)
        {
            // The synchronizer is looked up once per tuned action, and every invocation of that
            // action's interceptor reuses it.
            var syncronizer = _associationManager.GetAssociatedSyncronizer(property, actionManager);
            return new ActionInterceptor<ChangeCollectionActionArgs<ENTITY, ITEM>, bool>((args, inner) =>
            {
                // An item that is not in the collection makes the action return false without
                // running the inner removal or touching the synchronizer.
                if (!args.Collection.Contains(args.Item)) return false;
                if (!inner(args)) return false;
                // This runs only after the inner removal reported success, so a refused removal
                // leaves the association's other end unchanged.
                syncronizer.Remove(args.Item, args.Owner);
                return true;
            });
        }
    }
}

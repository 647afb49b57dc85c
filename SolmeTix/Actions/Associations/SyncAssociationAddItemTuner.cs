/*
 * Adds association syncing to add-item actions on collection properties that are association ends.
 * Tune keeps only the concrete AddCollectionItemAction, reads its property, asks the association
 * manager whether that property is a collection association end, and if so registers an
 * interceptor at a fixed priority. The interceptor skips items already in the collection, runs the
 * inner chain first, and calls the synchronizer only when that chain succeeds.
 */
using System;
using System.Linq;
using System.Reflection;

namespace SolmeTix.Actions.Associations
{
    public class SyncAssociationAddItemTuner<ENTITY, ITEM> : SolmeTix.Actions.Collections.AddItemActionTuner<ENTITY, ITEM> where ENTITY : class
    {
        /// <summary>
        /// Resolved once when the tuner is constructed and reused for every action it tunes.
        /// </summary>
        private IAssociationManager _associationManager = Type<IAssociationManager>.GetInstance();

        private bool CanDecorate(PropertyInfo property)
        {
            return _associationManager.IsCollectionAssociationEnd(property);
        }

        protected override void Tune(SolmeTix.Actions.Collections.IAddCollectionItemAction<ENTITY, ITEM> action, IActionManager actionManager)
        {
            // Actions of any other implementing type are left without the interceptor, with no
            // error.
            var target = action as SolmeTix.Actions.Collections.AddCollectionItemAction<ENTITY, ITEM>;
            if (target == null)
                return;

            PropertyInfo property = target.Property;

            if (!CanDecorate(property))
                return;

            var interceptor = CreateInterceptor(property, actionManager);
            // The interceptor is registered with SyncAssociationPriority.
            action.AddInterceptor(interceptor, Constants.InterceptorsPriority.SyncAssociationPriority);
        }

        private ActionInterceptor<SolmeTix.Actions.Collections.ChangeCollectionActionArgs<ENTITY, ITEM>, bool>
            CreateInterceptor(PropertyInfo property, IActionManager actionManager)
        {
            // The synchronizer is resolved once per property at tuning time and captured by the
            // closure, so every later add on that action shares it.
            IAssociationEndSyncronizer syncronizer = _associationManager.GetAssociatedSyncronizer(property, actionManager);
            return ((args, inner) =>
                {
                    // A duplicate returns false before the inner chain or the synchronizer runs,
                    // so neither the collection nor the other end changes.
                    if (args.Collection.Contains(args.Item))
                        return false;

                    // The other end is touched only after the inner chain reports success; a false
                    // from it leaves both sides as they were.
                    if (!inner(args))
                        return false;

                    syncronizer.Add(args.Item, args.Owner);
                    return true;
                });
        }
    }
}

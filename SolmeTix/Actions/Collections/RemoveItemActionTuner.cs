/*
 * Base for tuners that adjust remove-collection-item actions.
 */
namespace SolmeTix.Actions.Collections
{
    public abstract class RemoveItemActionTuner<ENTITY, ITEM> :
        ActionTuner<IRemoveCollectionItemAction<ENTITY, ITEM>>
    { }
}

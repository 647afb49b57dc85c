/*
 * Base for tuners that configure add-item actions on collection properties.
 */
namespace SolmeTix.Actions.Collections
{
    public abstract class AddItemActionTuner<ENTITY, ITEM> : ActionTuner<IAddCollectionItemAction<ENTITY, ITEM>>
    {
        protected AddItemActionTuner() { }
    }
}

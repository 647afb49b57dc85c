/*
 * Base for tuners that adjust get-property actions for an entity and property type.
 */
namespace SolmeTix.Actions.PropertyAccess
{
    public abstract class GetPropertyActionTuner<ENTITY, PROPERTY> : ActionTuner<IGetPropertyAction<ENTITY, PROPERTY>>
    {
        protected GetPropertyActionTuner() { }


    }
}

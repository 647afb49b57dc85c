/*
 * Contract for an executable action that reads a PROPERTY value from a TYPE owner.
 */
namespace SolmeTix.Actions.PropertyAccess
{
    public interface IGetPropertyAction<TYPE, PROPERTY> : IExecutableAction<TYPE, PROPERTY>, IObjectPropertyAction
    {
        PROPERTY GetValueCore(TYPE owner);
    }
}

/*
 * Executable property write that takes SetPropertyActionArgs and returns a bool. SetValueCore
 * takes the owner and the value directly.
 */
namespace SolmeTix.Actions.PropertyAccess
{
    public interface ISetPropertyAction<TYPE, PROPERTY> : IExecutableAction<SetPropertyActionArgs<TYPE, PROPERTY>, bool>, IObjectPropertyAction
    {
        void SetValueCore(TYPE owner, PROPERTY value);
    }
}

/*
 * Object-edit action with no members of its own; all behaviour comes from ValidatableAction.
 */
namespace SolmeTix.Actions.Objects
{
    public class ObjectEditAction<TYPE> : ValidatableAction, IObjectEditAction<TYPE>
    {
    }
}

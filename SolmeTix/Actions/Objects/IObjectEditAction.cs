namespace SolmeTix.Actions.Objects
{
    public interface IObjectEditAction<TYPE> : IAction
    {
    }
}

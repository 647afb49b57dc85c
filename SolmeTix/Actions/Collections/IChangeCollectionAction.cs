namespace SolmeTix.Actions.Collections
{
    public interface IChangeCollectionAction<TYPE, ITEM>
        : IExecutableAction<ChangeCollectionActionArgs<TYPE, ITEM>, bool>, IObjectPropertyAction
    {
    }
}

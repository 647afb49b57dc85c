namespace SolmeTix.Actions.Collections
{
    /// <summary>
    ///   Обертка для метода добавления элемента в коллекцию.
    /// </summary>
    /// <typeparam name = "TYPE">Тип объекта, чей метод перехватывается.</typeparam>
    /// <typeparam name = "ITEM">Тип элемента коллекции.</typeparam>
    /// <remarks>
    ///   Перехватчики этого типа будут получать и обрабатывать все действия добавления элеиента с типом <typeparamref
    ///    name = "ITEM" />
    ///    в коллекцию, вне зависимости от того, в какой именно класс коллекции вносятся изменения.
    /// </remarks>
    public abstract class AddItemInterceptor<TYPE, ITEM> : ChangeCollectionInterceptor<IAddCollectionItemAction<TYPE, ITEM>, TYPE, ITEM>
    {
    }
}

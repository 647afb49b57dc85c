namespace SolmeTix.Utils
{
    /// <summary>
    /// Элемент системы построения.
    /// </summary>
    public interface IBuildPartOld
    {
        /// <summary>
        /// Приоритет выполнения.
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// Получает признак возможности использования компонентом
        /// указанных аргументов.
        /// </summary>
        /// <param name="obj">Аргумент построения.</param>
        /// <param name="args">Аргументы построения.</param>
        /// <returns>
        /// Если работа компонента возможна с указанными аргументами,
        /// возвращает <see langword="true"/>, в обратном случае <see langword="false"/>.
        /// </returns>
        bool CanBuild(object obj, params object[] args);

        /// <summary>
        /// Создает экземпляр с использованием указанного аргумента.
        /// </summary>
        /// <param name="obj">Аргумент построения.</param>
        /// <param name="args">Аргументы построения.</param>
        /// <returns>Экземпляр.</returns>
        object Build(object obj, params object[] args);
    }
}

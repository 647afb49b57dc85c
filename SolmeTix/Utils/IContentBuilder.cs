namespace SolmeTix.Utils
{
    /// <summary>
    /// Построитель содержания.
    /// </summary>
    /// <typeparam name="ARG">Тип аргумента.</typeparam>
    [BuildPartAttribute]
    public interface IContentBuilder<ARG>
    {
        /// <summary>
        /// Получает признак возможности создания указанного аргумента.
        /// </summary>
        /// <param name="arg">Аргумент.</param>
        /// <returns>
        /// Если экземпляр может быть построен, возвращает <see langword="true"/>,
        /// в обратном случае <see langword="false"/>.
        /// </returns>
        bool CanBuild(ARG arg);

        /// <summary>
        /// Строит содержание из указанного аргумента.
        /// </summary>
        /// <param name="arg">Аргумент.</param>
        void Build(ARG arg);

        /// <summary>
        /// Name of the build context this builder serves.
        /// </summary>
        string Context { get; }
    }

    /// <summary>
    /// Построитель содержания.
    /// </summary>
    /// <typeparam name="ARG1">Тип первого аргумента.</typeparam>
    /// <typeparam name="ARG2">Тип второго аргумента.</typeparam>
    [BuildPartAttribute]
    public interface IContentBuilder<ARG1, ARG2>
    {
        /// <summary>
        /// Получает признак возможности создания указанных аргументов.
        /// </summary>
        /// <param name="arg1">Первый аргумент.</param>
        /// <param name="arg2">Второй аргумент.</param>
        /// <returns>
        /// Если экземпляр может быть построен, возвращает <see langword="true"/>,
        /// в обратном случае <see langword="false"/>.
        /// </returns>
        bool CanBuild(ARG1 arg1, ARG2 arg2);

        /// <summary>
        /// Строит содержание из указанных аргументов.
        /// </summary>
        /// <param name="arg1">Аргумент.</param>
        /// <param name="arg2">Аргумент.</param>
        void Build(ARG1 arg1, ARG2 arg2);

        /// <summary>
        /// Name of the build context this builder serves.
        /// </summary>
        string Context { get; }
    }

    /// <summary>
    /// Построитель содержания.
    /// </summary>
    /// <typeparam name="ARG1">Тип первого аргумента.</typeparam>
    /// <typeparam name="ARG2">Тип второго аргумента.</typeparam>
    /// <typeparam name="ARG3">Тип третьего аргумента.</typeparam>
    [BuildPartAttribute]
    public interface IContentBuilder<ARG1, ARG2, ARG3>
    {
        /// <summary>
        /// Получает признак возможности создания указанных аргументов.
        /// </summary>
        /// <param name="arg1">Первый аргумент.</param>
        /// <param name="arg2">Второй аргумент.</param>
        /// <param name="arg3">Третий аргумент.</param>
        /// <returns>
        /// Если экземпляр может быть построен, возвращает <see langword="true"/>,
        /// в обратном случае <see langword="false"/>.
        /// </returns>
        bool CanBuild(ARG1 arg1, ARG2 arg2, ARG3 arg3);

        /// <summary>
        /// Строит содержание из указанных аргументов.
        /// </summary>
        /// <param name="arg1">Аргумент.</param>
        /// <param name="arg2">Аргумент.</param>
        /// <param name="arg3">Аргумент.</param>
        void Build(ARG1 arg1, ARG2 arg2, ARG3 arg3);

        /// <summary>
        /// Name of the build context this builder serves.
        /// </summary>
        string Context { get; }
    }

    /// <summary>
    /// Content builder with four arguments; unlike the others it has no result.
    /// </summary>
    [BuildPartAttribute]
    public interface IContentBuilder<ARG1, ARG2, ARG3, ARG4>
    {
        /// <summary>
        /// Returns whether this builder accepts the given four arguments.
        /// </summary>
        bool CanBuild(ARG1 arg1, ARG2 arg2, ARG3 arg3, ARG4 arg4);

        /// <summary>
        /// Builds content from the four arguments.
        /// </summary>
        void Build(ARG1 arg1, ARG2 arg2, ARG3 arg3, ARG4 arg4);

        /// <summary>
        /// Name of the build context this builder serves.
        /// </summary>
        string Context { get; }
    }
}

namespace SolmeTix.Utils
{
    /// <summary>
    /// Фабрика.
    /// </summary>
    /// <typeparam name="RESULT">Тип результата.</typeparam>
    [BuildPartAttribute]
    public interface IFactory<RESULT>
    {
        /// <summary>
        /// Проверка возможности создания экземпляра.
        /// </summary>
        /// <returns>Факт возможности создания экземпляра.</returns>
        bool CanBuild();

        /// <summary>
        /// Создание экземпляра.
        /// </summary>
        /// <returns>Экземпляр.</returns>
        RESULT Build();
    
        /// <summary>
        /// Name of the build context this factory serves.
        /// </summary>
        string Context { get; }
    }

    /// <summary>
    /// Фабрика.
    /// </summary>
    /// <typeparam name="ARG">Тип аргумента.</typeparam>
    /// <typeparam name="RESULT">Тип результата.</typeparam>
    [BuildPartAttribute]
    public interface IFactory<ARG, RESULT>
    {
        /// <summary>
        /// Проверка возможности создания экземпляра с указанным аргументом.
        /// </summary>
        /// <param name="arg">Аргумент.</param>
        /// <returns>Факт возможности создания экземпляра.</returns>
        bool CanBuild(ARG arg);

        /// <summary>
        /// Создание экземпляра с указанным аргументом.
        /// </summary>
        /// <param name="arg">Аргумент.</param>
        /// <returns>Экземпляр.</returns>
        RESULT Build(ARG arg);

        /// <summary>
        /// Name of the build context this factory serves.
        /// </summary>
        string Context { get; }
    }

    /// <summary>
    /// Фабрика.
    /// </summary>
    /// <typeparam name="ARG1">Тип первого аргумента.</typeparam>
    /// <typeparam name="ARG2">Тип второго аргумента.</typeparam>
    /// <typeparam name="RESULT">Тип результата.</typeparam>
    [BuildPartAttribute]
    public interface IFactory<ARG1, ARG2, RESULT>
    {
        /// <summary>
        /// Проверка возможности создания экземпляра с указанными аргументами.
        /// </summary>
        /// <param name="arg1">Аргумент.</param>
        /// <param name="arg2">Аргумент.</param>
        /// <returns>Факт возможности создания экземпляра.</returns>
        bool CanBuild(ARG1 arg1, ARG2 arg2);

        /// <summary>
        /// Создание экземпляра с указанными аргументами.
        /// </summary>
        /// <param name="arg1">Аргумент.</param>
        /// <param name="arg2">Аргумент.</param>
        /// <returns>Экземпляр.</returns>
        RESULT Build(ARG1 arg1, ARG2 arg2);

        /// <summary>
        /// Name of the build context this factory serves.
        /// </summary>
        string Context { get; }
    }

    /// <summary>
    /// Фабрика.
    /// </summary>
    /// <typeparam name="ARG1">Тип первого аргумента.</typeparam>
    /// <typeparam name="ARG2">Тип второго аргумента.</typeparam>
    /// <typeparam name="ARG3">Тип третьего аргумента.</typeparam>
    /// <typeparam name="RESULT">Тип результата.</typeparam>
    [BuildPartAttribute]
    public interface IFactory<ARG1, ARG2, ARG3, RESULT>
    {
        /// <summary>
        /// Проверка возможности создания экземпляра с указанными аргументами.
        /// </summary>
        /// <param name="arg1">Аргумент.</param>
        /// <param name="arg2">Аргумент.</param>
        /// <param name="arg3">Аргумент.</param>
        /// <returns>Факт возможности создания экземпляра.</returns>
        bool CanBuild(ARG1 arg1, ARG2 arg2, ARG3 arg3);

        /// <summary>
        /// Создание экземпляра с указанными аргументами.
        /// </summary>
        /// <param name="arg1">Аргумент.</param>
        /// <param name="arg2">Аргумент.</param>
        /// <param name="arg3">Аргумент.</param>
        /// <returns>Экземпляр.</returns>
        RESULT Build(ARG1 arg1, ARG2 arg2, ARG3 arg3);

        /// <summary>
        /// Name of the build context this factory serves.
        /// </summary>
        string Context { get; }
    }
}

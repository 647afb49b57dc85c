namespace SolmeTix.Utils
{
    /// <summary>
    /// Фабрика.
    /// </summary>
    /// <typeparam name="ARG1">Тип первого аргумента.</typeparam>
    /// <typeparam name="ARG2">Тип второго аргумента.</typeparam>
    /// <typeparam name="RESULT">Тип результата.</typeparam>
    public abstract class Factory<ARG1, ARG2, RESULT> : ContentBuilder, IFactory<ARG1, ARG2, RESULT>
    {
        #region IFactory<ARG1,RESULT> Members

        /// <summary>
        /// Проверка возможности создания экземпляра с указанными аргументами.
        /// </summary>
        /// <param name="arg1">Аргумент.</param>
        /// <param name="arg2">Аргумент.</param>
        /// <returns>Факт возможности создания экземпляра.</returns>
        public abstract bool CanBuild(ARG1 arg1, ARG2 arg2);

        /// <summary>
        /// Создание экземпляра с указанными аргументами.
        /// </summary>
        /// <param name="arg1">Аргумент.</param>
        /// <param name="arg2">Аргумент.</param>
        /// <returns>Экземпляр.</returns>
        public abstract RESULT Build(ARG1 arg1, ARG2 arg2);

        #endregion
    }
}

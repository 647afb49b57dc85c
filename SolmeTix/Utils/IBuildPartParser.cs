namespace SolmeTix.Utils
{
    /// <summary>
    /// Парсер определений.
    /// </summary>
    public interface IBuildPartParser
    {
        /// <summary>
        /// Получает признак возмоности разбора определения.
        /// </summary>
        /// <param name="buildPart">Определение.</param>
        /// <param name="result">Разобранный результат.</param>
        /// <returns>
        /// Если разбор успешен, возвращает <see langword="true"/>,
        /// в обратном случае <see langword="false"/>.
        /// </returns>
        bool TryParse(object buildPart, out IBuildPart result);
    }
}

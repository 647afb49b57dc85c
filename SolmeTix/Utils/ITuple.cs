namespace SolmeTix.Utils
{
    /// <summary>
    /// Кортеж фиксированной длины.
    /// </summary>
    public interface ITuple
    {
        /// <summary>
        /// Получает элементы кортежа.
        /// </summary>
        object[] Items { get; }
    }
}

namespace SolmeTix.Utils
{
    /// <summary>
    /// Оболочка для экземпляра объекта.
    /// </summary>
    public interface IWrapper
    {
        /// <summary>
        /// Экземпляр.
        /// </summary>
        object Instance { get; }
    }
}

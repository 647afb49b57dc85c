namespace SolmeTix.Utils
{
    /// <summary>
    /// Объект с приоритетом.
    /// </summary>
    public interface IPriorityOrdered
    {
        /// <summary>
        /// Приоритет.
        /// </summary>
        int Priority { get; }
    }
}

using System.Collections.Generic;

namespace SolmeTix.Utils
{
    /// <summary>
    /// Объект с зависимостью по порядку выполнения.
    /// </summary>
    public interface IDependencyOrdered
    {
        /// <summary>
        /// Уникальное имя объекта.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Коллекция имеен объектов, которые
        /// должны запускаться перед данным объектом.
        /// </summary>
        IEnumerable<string> RunsBefore { get; }

        /// <summary>
        /// Коллекция имеен объектов, которые
        /// должны запускаться после данного объекта.
        /// </summary>
        IEnumerable<string> RunsAfter { get; }
    }
}

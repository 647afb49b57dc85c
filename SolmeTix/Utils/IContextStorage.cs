using System;

namespace SolmeTix.Utils
{
    /// <summary>
    /// Хранилище контекста.
    /// </summary>
    public interface IContextStorage : IDisposable
    {
        /// <summary>
        /// Добавляет или заменяет значение по указанному ключу.
        /// </summary>
        /// <param name="key">Ключ.</param>
        /// <param name="value">Значение.</param>
        void AddOrReplace(object key, object value);

        /// <summary>
        /// Получает значение по указанному ключу.
        /// </summary>
        /// <param name="key">Ключ.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Признак наличия значения.</returns>
        bool TryGetValue(object key, out object value);

        /// <summary>
        /// Удаляет значение по указанному ключу.
        /// </summary>
        /// <param name="key">Ключ.</param>
        /// <returns>Признак удаления.</returns>
        bool Remove(object key);

        /// <summary>
        /// Очищает хранилище.
        /// </summary>
        void Clear();
    }
}

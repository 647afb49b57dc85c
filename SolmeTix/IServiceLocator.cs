using System;
using System.Collections.Generic;

namespace SolmeTix
{
    /// <summary>
    /// Сервис локатор.
    /// </summary>
    public interface IServiceLocator
    {
        /// <summary>
        /// Получает экземпляр указанного типа.
        /// </summary>
        /// <param name="serviceType">Тип.</param>
        /// <param name="key">Идентификатор экземпляра указанного типа.</param>
        /// <returns>Экземпляр указанного типа.</returns>
        object GetInstance(Type serviceType, string key);

        /// <summary>
        /// Получает все экземпляры указанного типа.
        /// </summary>
        /// <param name="serviceType">Тип.</param>
        /// <returns>Все экземпляры указанного типа.</returns>
        IEnumerable<object> GetAllInstances(Type serviceType);
    }
}

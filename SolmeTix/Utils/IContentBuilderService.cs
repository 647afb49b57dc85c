using System;
using System.Collections.Generic;

namespace SolmeTix.Utils
{
    /// <summary>
    /// Сервис построения содержания.
    /// </summary>
    public interface IContentBuilderService
    {
        /// <summary>
        /// Строит содержание,<br/>
        /// используя заданный контекст, указанный узел и аргументы.
        /// </summary>
        /// <param name="context">Контекст построения.</param>
        /// <param name="node">Узел.</param>
        /// <param name="args">Аргументы построения.</param>
        void Build(string context, object node, params object[] args);

        /// <summary>
        /// Создает экземпляр указанного типа,<br/>
        /// используя заданный контекст и указанные аргументы.
        /// </summary>
        /// <param name="context">Контекст построения.</param>
        /// <param name="resultType">Тип необходимого экземпляра.</param>
        /// <param name="args">Аргументы построения.</param>
        /// <returns>Созданный экземпляр.</returns>
        object Create(string context, Type resultType, params object[] args);

        /// <summary>
        /// Получает все компоненты построителя для заданного контеста
        /// в порядке приоритетности.
        /// </summary>
        /// <param name="context">Контекст построения.</param>
        /// <returns>Все компоненты построителя для заданного контеста в порядке приоритетности.</returns>
        IEnumerable<object> GetOrderedBuilders(string context);
    }
}

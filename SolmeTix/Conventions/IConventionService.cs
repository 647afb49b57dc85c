using System;

namespace SolmeTix.Conventions
{
    /// <summary>
    /// Сервис условностей.
    /// </summary>
    public interface IConventionService
    {
        /// <summary>
        /// Добавляет указанному конфигурационному объекту определенные ранее условности.
        /// </summary>
        /// <remarks>
        /// Условности добавляются в зависимости от типа объекта <paramref name="config"/>.
        /// </remarks>
        /// <param name="config">Конфигурационный объект.</param>
        void ApllyTo(object config);

        /// <summary>
        /// Регистрирует условность с указанным приортитетом,<br/>
        /// применяемую к объекту определенного типа.
        /// </summary>
        /// <typeparam name="T">Тип объекта, к которому применяется условность.</typeparam>
        /// <param name="convention">Условность.</param>
        /// <param name="priority">Приоритет.</param>
        void RegisterConvention<T>(Action<T> convention, int priority);
    }
}

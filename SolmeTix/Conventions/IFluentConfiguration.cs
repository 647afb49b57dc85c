using System.ComponentModel.Composition;

namespace SolmeTix.Conventions
{
    /// <summary>
    /// Конфигурационная настройка.
    /// </summary>
    [InheritedExport]
    public interface IFluentConfiguration
    {
        /// <summary>
        /// Применяет конфигурационные настройки на указанном сервисе условностей.
        /// </summary>
        /// <param name="service">Сервис условностей, на котором требуется применить конфигурационные настройки.</param>
        void Apply(IConventionService service);
    }
}

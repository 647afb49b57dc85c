using System.ComponentModel.Composition;

namespace SolmeTix.Conventions
{
    /// <summary>
    /// Регистратор условностей применяемых к конфигурационным настройкам
    /// </summary>
    [InheritedExport]
    public interface IConventionRegistrator
    {
        /// <summary>
        /// Регистрация конфигурационных настроек на сервисе условностей.
        /// </summary>
        /// <param name="service">Сервис условностей, на котором требуется зарегистрировать конфигурационные настройки/</param>
        void RegisterConventions(IConventionService service);
    }
}

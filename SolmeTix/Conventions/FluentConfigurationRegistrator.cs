using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace SolmeTix.Conventions
{
    /// <summary>
    /// Регистратор конфигурационных настроек <see cref="IFluentConfiguration"/>
    /// </summary>
    internal class FluentConfigurationRegistrator : IConventionRegistrator
    {
        /// <summary>
        /// Filled by MEF with every exported IFluentConfiguration; the count may be zero.
        /// </summary>
        private readonly IEnumerable<IFluentConfiguration> _configs;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="configs">Конфигурационные настройки.</param>
        [ImportingConstructor]
        public FluentConfigurationRegistrator([ImportMany] IEnumerable<IFluentConfiguration> configs)
        {
            _configs = configs;
        }

        /// <summary>
        /// Регистрация конфигурационных настроек на сервисе условностей.
        /// </summary>
        /// <param name="service">Сервис условностей, на котором требуется зарегистрировать конфигурационные настройки/</param>
        public void RegisterConventions(IConventionService service)
        {
            // Applied in the order MEF supplies them, with no sorting by priority or dependency.
            foreach (var config in _configs)
            {
                config.Apply(service);
            }
        }
    }
}

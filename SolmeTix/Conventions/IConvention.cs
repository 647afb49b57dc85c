namespace SolmeTix.Conventions
{
    /// <summary>
    /// Условность, предоставляемая конфигурационной настройкой <see cref="IFluentConfiguration"/>.
    /// </summary>
    public interface IConvention
    {
        /// <summary>
        /// Применяет условность к конфигурационным настройкам.
        /// </summary>
        /// <param name="config">
        /// Конфигурационные настройки, которвые модифицирует условность.
        /// </param>
        void Apply(object config);
    }
}

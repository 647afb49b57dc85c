namespace SolmeTix.Conventions
{
    /// <summary>
    /// Доступ к текущему сервису условностей.
    /// </summary>
    public static class ConventionsService
    {
        /// <summary>
        /// Добавляет указанному конфигурационному объекту определенные ранее условности.
        /// </summary>
        /// <param name="config">Конфигурационный объект.</param>
        public static void ApplyTo(object config)
        {
            System.Type<IConventionService>.GetInstance().ApllyTo(config);
        }
    }
}

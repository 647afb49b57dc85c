using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix
{
    /// <summary>
    /// Точка доступа к текущему сервис локатору.
    /// </summary>
    public static class ServiceLocator
    {
        private static Func<IServiceLocator> _provider;

        /// <summary>
        /// Текущий сервис локатор, полученный от установленного поставщика.
        /// </summary>
        public static IServiceLocator Current
        {
            get { return _provider(); }
        }

        /// <summary>
        /// Устанавливает поставщика сервис локатора.
        /// </summary>
        /// <param name="provider">Поставщик.</param>
        public static void SetProvider(Func<IServiceLocator> provider)
        {
            Guard.Null(() => provider);

            _provider = provider;
        }

        /// <summary>
        /// Получает экземпляр указанного типа.
        /// </summary>
        public static T GetInstance<T>()
        {
            return Current.GetInstance<T>();
        }

        /// <summary>
        /// Получает все экземпляры указанного типа.
        /// </summary>
        public static IEnumerable<T> GetAllInstances<T>()
        {
            return Current.GetAllInstances<T>();
        }
    }
}

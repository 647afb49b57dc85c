using System;
using System.Collections.Generic;

namespace SolmeTix.Utils
{
    /// <summary>
    /// Построитель.
    /// </summary>
    public interface IBuilder
    {
        /// <summary>
        /// Получает цепочку определений.
        /// </summary>
        /// <param name="type">Тип создаваемого компонента.</param>
        /// <param name="args">Аргументы построения.</param>
        /// <returns>Цепочка определений.</returns>
        IEnumerable<IBuildPartOld> GetBuildChain(Type type, params object[] args);

        /// <summary>
        /// Добавляет определение из указанного типа.
        /// </summary>
        /// <param name="partType">Тип определения для добавления.</param>
        void AddPart(Type partType);

        /// <summary>
        /// Добавляет указанное определение.
        /// </summary>
        /// <param name="part">Определение.</param>
        void AddPart(IBuildPartOld part);
    }
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace Dorlevex.Utils
{
    /// <summary>
    /// Сравнивает два объекта.
    /// </summary>
    /// <typeparam name="T">Тип объекта для сравнения.</typeparam>
    public class Comparer<T> : IComparer<T>
    {
        /// <summary>
        /// Adapts a delegate to IComparer&lt;T&gt;, for example for List&lt;T&gt;.Sort. Inside
        /// Dorlevex.Utils this name hides System.Collections.Generic.Comparer&lt;T&gt;. A null
        /// delegate is stored as is, and Compare then throws NullReferenceException.
        /// </summary>
        private readonly Func<T, T, int> _compare;

        /// <summary>
        /// Конструктор создает новый экземпляр класса, который сравнивает два объекта.
        /// </summary>
        /// <param name="compare">Функция сравнения двух объектов.</param>
        public Comparer(Func<T,T,int> compare)
        {
            _compare = compare;
        }

        /// <summary>
        /// Сравнивает объекты x и y.
        /// </summary>
        /// <param name="x">Первый объект</param>
        /// <param name="y">Второй объект</param>
        /// <returns>Знаковое целое число, определяющее относительные значения объектов x и y.</returns>
        public int Compare(T x, T y)
        {
            return _compare(x, y);
        }
    }
}

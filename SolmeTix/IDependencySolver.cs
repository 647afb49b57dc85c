using System;
using System.Collections.Generic;

/// <summary>
/// Упорядочивает объекты с учетом их зависимостей.
/// </summary>
public interface IDependencySolver
{
    /// <summary>
    /// Получает объекты в порядке выполнения.
    /// </summary>
    /// <typeparam name="T">Тип объектов.</typeparam>
    /// <param name="sequence">Объекты.</param>
    /// <param name="getItemName">Получение имени объекта.</param>
    /// <returns>Упорядоченные объекты.</returns>
    IEnumerable<T> Solve<T>(IEnumerable<T> sequence, Func<T, string> getItemName);
}

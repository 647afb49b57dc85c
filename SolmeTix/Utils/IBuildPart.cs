using System;

namespace SolmeTix.Utils
{
    /// <summary>
    /// Компонент построителя.
    /// </summary>
    public interface IBuildPart : IPriorityOrdered, IDependencyOrdered
    {
        /// <summary>
        /// Получает признак возможности использования компонентом
        /// указанных типов аргументов и типа результата в сочетании.
        /// </summary>
        /// <param name="argsTypes">Массив типов аргументов.</param>
        /// <param name="resultType">Тип результата.</param>
        /// <returns>
        /// Если работа компонента возможна с такими типами, возвращает <see langword="true"/>,
        /// в обратном случае <see langword="false"/>.
        /// </returns>
        bool IsValidArgumentTypes(Type[] argsTypes, Type resultType);

        /// <summary>
        /// Получает признак возможности использования компонентом
        /// указанных аргументов.
        /// </summary>
        /// <param name="arg1">Первый аргумент.</param>
        /// <param name="arg2">Второй аргумент.</param>
        /// <param name="arg3">Третий аргумент.</param>
        /// <param name="args">Массив аргументов.</param>
        /// <returns>
        /// Если работа компонента возможна с таким аргументом, возвращает <see langword="true"/>,
        /// в обратном случае <see langword="false"/>.
        /// </returns>
        bool CanBuild(object arg1, object arg2, object arg3, object[] args);

        /// <summary>
        /// Создает экземпляр с использованием указанных аргументов.
        /// </summary>
        /// <param name="arg1">Первый аргумент.</param>
        /// <param name="arg2">Второй аргумент.</param>
        /// <param name="arg3">Третий аргумент.</param>
        /// <param name="args">Массив аргументов.</param>
        /// <returns>Экземпляр.</returns>
        object Build(object arg1, object arg2, object arg3, object[] args);

        /// <summary>
        /// Name of the build context the part belongs to, used to select parts per context.
        /// </summary>
        string Context { get; }
    }
}

#region Usings
using System;
using System.ComponentModel;
using System.Diagnostics;
using SolmeTix.Utils;
#endregion

namespace SolmeTix.Actions.CustomActions
{
    /// <summary>
    ///   Обертка для метода с аргументом и возвращаемым значением.
    /// </summary>
    /// <typeparam name = "TYPE">Тип объекта, чей метод перехватывается.</typeparam>
    /// <typeparam name = "ARG1">Тип первого параметра метода..</typeparam>
    /// <typeparam name = "ARG2">Тип второго параметра метода..</typeparam>
    /// <typeparam name = "RESULT">Тип возвращаемого методом значения.</typeparam>
    public abstract class MethodCallInterceptor<TYPE, ARG1, ARG2, RESULT> : 
        Interceptor<IMethodCallAction<TYPE, ARG1, ARG2, RESULT>, Triple<TYPE, ARG1, ARG2>, RESULT>
    {
        /// <summary>
        /// The inner action and arguments are kept per thread so that Invoke can reach them without
        /// passing them through the abstract Intercept.
        /// </summary>
        [ThreadStatic]
        private static Func<Triple<TYPE, ARG1, ARG2>, RESULT> _currentInnerAction;

        [ThreadStatic]
        private static Triple<TYPE, ARG1, ARG2> _currentArgs;

        /// <summary>
        /// Действие перехватчика. Выполняет действия перед и после вызова метода.
        /// </summary>
        /// <param name="instance">Экземпляр объекта.</param>
        /// <param name="arg1">Первый аргумент метода объекта.</param>
        /// <param name="arg2">Второй аргумент метода объекта.</param>
        /// <returns>Результат метода объекта.</returns>
        protected abstract RESULT Intercept(TYPE instance, ARG1 arg1, ARG2 arg2);

        /// <summary>
        ///   Проверяет, должен ли обрабатывать перехватчик по его действию.
        /// </summary>
        /// <param name="action">Действие.</param>
        /// <returns>
        ///   Была ли обработана информация.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override bool CanIntercept(IMethodCallAction<TYPE, ARG1, ARG2, RESULT> action)
        {
            return this.CanIntercept(action.Name);
        }

        /// <summary>
        /// Действие перехватчика. Перехватывает текущие аргументы метода и вызывает метод <see cref="MethodCallInterceptor{TYPE,ARG1,ARG2,RESULT}.Intercept(TYPE,ARG1,ARG2)"/> перехватчика. 
        /// </summary>
        /// <param name="args">Текущие аргументы метода объекта.</param>
        /// <param name="action">Вызываемое следующим по цепочке действие.</param>
        /// <returns>Результата метода объекта.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override RESULT Intercept(Triple<TYPE, ARG1, ARG2> args, Func<Triple<TYPE, ARG1, ARG2>, RESULT> action)
        {
            // The previous values are saved and then restored in finally, so nested or reentrant
            // interceptions on the same thread each see their own chain after an exception too.
            var oldInnerAction = _currentInnerAction;
            var oldArgs = _currentArgs;
            _currentInnerAction = action;
            _currentArgs = args;
            try
            {
                return Intercept(args.Item1, args.Item2, args.Item3);
            }
            finally
            {
                _currentInnerAction = oldInnerAction;
                _currentArgs = oldArgs;
            }
        }

        protected virtual bool CanIntercept(string actionName) 
        {
            return true;
        }

        /// <summary>
        ///   Выполняет действие следующего по цепочке перехватчика или завершает цепочку вызовом метода объекта, если следуюших по цепочке перехватчиков нет.
        /// </summary>
        /// <returns>Результат выполнения следующего по цепочке перехватчика или результат метода объекта, если следуюших по цепочке перехватчиков нет</returns>
        protected RESULT Invoke()
        {
            // Invoke is valid only during Intercept; outside it the thread-static action is null
            // or belongs to an outer call.
            Debug.Assert(_currentInnerAction != null);
            return _currentInnerAction(_currentArgs);
        }

        /// <summary>
        /// Calls the rest of the chain on the same instance with replaced arguments.
        /// </summary>
        protected RESULT Invoke(ARG1 arg1, ARG2 arg2)
        {
            Debug.Assert(_currentInnerAction != null);
            return _currentInnerAction(new Triple<TYPE, ARG1, ARG2>(_currentArgs.Item1, arg1, arg2));
        }
    }
}

using System;
using SolmeTix.Actions;
using SolmeTix.Utils;
using SolmeTix.Validation;
using System.ComponentModel;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ActionValidatorExtentionMethods
    {
        /// <summary>
        /// Выполняет валидацию действия и возвращает true, если валидация успешна, иначе false
        /// </summary>
        public static Boolean IsValid<ARGS>(this IActionValidator actionValidator, ARGS args)
        {
            // ExceptionAction.Cancel makes a failed rule return a result instead of throwing, so
            // only IsValid is read.
            return actionValidator.Validate(args, ExceptionAction.Cancel).IsValid;
        }

        /// <summary>
        /// Выполняет валидацию действия и возвращает true, если валидация успешна, иначе false
        /// </summary>
        public static Boolean IsValid<T1, T2>(this IActionValidator actionValidator, T1 arg1, T2 arg2)
        {
            // Several arguments are packed into one Pair, Triple or Quad value, so rules must be
            // written for that tuple type.
            return actionValidator.Validate(new Pair<T1, T2>(arg1, arg2), ExceptionAction.Cancel).IsValid;
        }

        /// <summary>
        /// Выполняет валидацию действия и возвращает true, если валидация успешна, иначе false
        /// </summary>
        public static Boolean IsValid<T1, T2, T3>(this IActionValidator actionValidator, T1 arg1, T2 arg2, T3 arg3)
        {
            return actionValidator.Validate(new Triple<T1, T2, T3>(arg1, arg2, arg3), ExceptionAction.Cancel).IsValid;
        }

        /// <summary>
        /// Выполняет валидацию действия и возвращает true, если валидация успешна, иначе false
        /// </summary>
        public static Boolean IsValid<T1, T2, T3, T4>(this IActionValidator actionValidator, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            return actionValidator.Validate(new Quad<T1, T2, T3, T4>(arg1, arg2, arg3, arg4), ExceptionAction.Cancel).IsValid;
        }

        /// <summary>
        /// Вызывает метод валидатора для двух аргументов
        /// </summary>
        public static IValidationResult Validate<T1, T2>(this IActionValidator actionValidator, T1 arg1, T2 arg2, ExceptionAction exceptionAction)
        {
            // Passes the caller's ExceptionAction through, unlike IsValid, which always uses
            // Cancel.
            return actionValidator.Validate(new Pair<T1, T2>(arg1, arg2), exceptionAction);
        }

        /// <summary>
        /// Вызывает метод валидатора для трех аргументов
        /// </summary>
        public static IValidationResult Validate<T1, T2, T3>(this IActionValidator actionValidator, T1 arg1, T2 arg2, T3 arg3, ExceptionAction exceptionAction)
        {
            return actionValidator.Validate(new Triple<T1, T2, T3>(arg1, arg2, arg3), exceptionAction);
        }

        /// <summary>
        /// Вызывает метод валидатора для четырех аргументов
        /// </summary>
        public static IValidationResult Validate<T1, T2, T3, T4>(this IActionValidator actionValidator, T1 arg1, T2 arg2, T3 arg3, T4 arg4, ExceptionAction exceptionAction)
        {
            return actionValidator.Validate(new Quad<T1, T2, T3, T4>(arg1, arg2, arg3, arg4), exceptionAction);
        }

        /// <summary>
        /// Добавляет правило в список правил валидации. Валидация считается пройденной, если делегат вернул true
        /// </summary>
        public static void AddRule<ARGS>(this IActionValidator validator, Func<ARGS, bool> rule)
        {
            Guard.Null(() => validator);
            Guard.Null(() => rule);

            // A false result from the rule becomes an ArgumentException-type error with an empty
            // message at Exception level.
            validator.AddRule(new DynamicRule<ARGS>(rule, String.Empty, typeof(ArgumentException), ErrorLevel.Exception));
        }

        /// <summary>
        /// Добавляет правило в список правил валидации. Валидация считается пройденной, если делегат вернул null
        /// </summary>
        public static void AddRule<ARGS>(this IActionValidator validator, Func<ARGS, IValidationResult> rule)
        {
            Guard.Null(() => validator);
            Guard.Null(() => rule);

            validator.AddRule(new DynamicRule<ARGS>(rule));
        }
    }
}

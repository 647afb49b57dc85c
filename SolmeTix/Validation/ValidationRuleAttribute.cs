/*
 * Marks a method as a validation rule, at most once per method and not inherited by overrides. It
 * carries the rule's name, rule set, description, error text, exception type and error level. It
 * is marked Serializable.
 */
using System;

namespace SolmeTix.Validation
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    [Serializable]
    public class ValidationRuleAttribute : Attribute
    {
        public ValidationRuleAttribute()
        {
            // An attribute that never assigns ExceptionType still holds ArgumentException, while
            // ErrorLevel keeps its enum default.
            ExceptionType = typeof(ArgumentException);
        }

        /// <summary>
        /// 校验规则名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 校验规则集
        /// </summary>
        public string RuleSet { get; set; }

        /// <summary>
        /// 校验描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 校验失败后异常提示信息
        /// </summary>
        public string ErrorText { get; set; }

        /// <summary>
        /// 校验失败后异常的类型
        /// </summary>
        public Type ExceptionType { get; set; }

        /// <summary>
        /// 错误等级
        /// </summary>
        public ErrorLevel ErrorLevel { get; set; }
    }
}

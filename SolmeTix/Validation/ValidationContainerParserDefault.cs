using System;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Validation
{
    /// <summary>
    /// Parser for container methods that return IValidationResult directly; the error argument is
    /// not used.
    /// </summary>
    public class ValidationContainerParserDefault : ValidationContainerParserBase
    {
        #region ValidationContainerParserBase

        protected override Boolean Fit(MethodInfo method, Type actionArgsType)
        {
            return Fit(method, typeof(IValidationResult), actionArgsType);
        }

        protected override Func<ARGS, IValidationResult> CreateRuleDelegate<ARGS>(MethodInfo method, object instance, IValidationResult error)
        {
            // The method is bound as is when its signature can bind to Func of ARGS and
            // IValidationResult; a value-type argument that needs boxing is passed through reflection.
            if (!typeof(ARGS).IsValueType || method.GetParameters()[0].ParameterType == typeof(ARGS))
                return (Func<ARGS, IValidationResult>)Delegate.CreateDelegate(typeof(Func<ARGS, IValidationResult>), instance, method);
            return args => (IValidationResult)method.Invoke(instance, new object[] { args });
        }

        #endregion
    }
}

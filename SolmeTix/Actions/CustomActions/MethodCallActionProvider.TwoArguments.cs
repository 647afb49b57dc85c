using System;
using System.Reflection;
using SolmeTix.Validation;

namespace SolmeTix.Actions.CustomActions
{
    /// <summary>
    /// Provider for methods taking two arguments and returning a result; the base class picks
    /// between the built action, child-class forwarding and base-class dispatch.
    /// </summary>
    internal class MethodCallActionProvider<TYPE, ARG1, ARG2, RESULT> : MethodCallActionProvider<TYPE>
    {
        private readonly Func<TYPE, ARG1, ARG2, RESULT> _func;

        public MethodCallActionProvider(Func<TYPE, ARG1, ARG2, RESULT> func, MethodInfo method, string name)
            : base(method, name)
        {
            _func = func;
        }

        protected override System.Type ChildActionDef
        {
            get { return typeof(MethodCallActionForChildClass<,,,>); }
        }

        protected override System.Type ParentActionDef
        {
            get { return typeof(MethodCallActionForBaseClass<,,,>); }
        }

        protected override System.Type ExpectedType
        {
            get { return typeof(IMethodCallAction<TYPE,ARG1,ARG2,RESULT>); }
        }

        protected override IAction BuildAction()
        {
            return new MethodCallAction<TYPE, ARG1, ARG2, RESULT>(_func, name);
        }
    }
}

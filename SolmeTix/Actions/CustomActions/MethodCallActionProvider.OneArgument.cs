/*
 * Supplies one-argument method-call actions. The constructor keeps the delegate and passes the
 * method and name to the base provider. The three type-valued overrides give the base the open
 * generic definitions with three type parameters for child-class and base-class actions, and the
 * closed interface type expected for this TYPE, ARG and RESULT.
 */
using System;
using System.Reflection;
using SolmeTix.Utils;
using SolmeTix.Events;

namespace SolmeTix.Actions.CustomActions
{
    class MethodCallActionProvider<TYPE, ARG, RESULT> : MethodCallActionProvider<TYPE>
    {
        private readonly Func<TYPE, ARG, RESULT> _func;
        
        public MethodCallActionProvider(Func<TYPE, ARG, RESULT> func, MethodInfo method, String name)
            : base(method, name) 
        { 
            _func = func; 
        }

        protected override Type ChildActionDef
        {
            get { return typeof(MethodCallActionForChildClass<,,>); }
        }

        protected override Type ParentActionDef
        {
            get { return typeof(MethodCallActionForBaseClass<,,>); }
        }

        protected override Type ExpectedType
        {
            get { return typeof(IMethodCallAction<TYPE, ARG, RESULT>); }
        }

        /// <summary>
        /// Each call builds a new action around the same stored delegate.
        /// </summary>
        protected override IAction BuildAction()
        {
            return new MethodCallAction<TYPE, ARG, RESULT>(_func, name);
        }
    }

}

/*
 * Supplies the method-call action for a parameterless method returning RESULT by wrapping the
 * given delegate in a MethodCallAction. It also names the child-class and base-class action
 * definitions and the IMethodCallAction interface that the base provider expects.
 */
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Linq.Expressions;

namespace SolmeTix.Actions.CustomActions
{
	internal class MethodCallActionProvider<TYPE, RESULT> : MethodCallActionProvider<TYPE>
	{
		private readonly Func<TYPE, RESULT> _func;

		public MethodCallActionProvider(Func<TYPE, RESULT> func, MethodInfo method, string name)
			: base(method, name)
		{
			_func = func;
		}

		protected override Type ChildActionDef
		{
			get { return typeof(MethodCallActionForChildClass<,>); }
		}

		protected override Type ParentActionDef
		{
			get { return typeof(MethodCallActionForBaseClass<,>); }
		}

		protected override Type ExpectedType
		{
			get { return typeof(IMethodCallAction<TYPE, RESULT>); }
		}

		/// <summary>
		/// Each call creates a new action from the stored delegate and the inherited name.
		/// </summary>
		protected override IAction BuildAction()
		{
			return new MethodCallAction<TYPE, RESULT>(_func, name);
		}
	}
}

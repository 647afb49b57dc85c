/*
 * Supplies ISetPropertyAction<TYPE, PROPERTY> for one reflected property. An exact request yields
 * a SetPropertyAction built from the stored setter delegate, and requests for related entity types
 * close the base-class or child-class set action definitions.
 */
using System;
using System.Reflection;

namespace SolmeTix.Actions.PropertyAccess
{
	internal class SetPropertyActionProvider<TYPE, PROPERTY> : PropertyAccessActionProvider<TYPE, PROPERTY>
	{
		private Action<TYPE, PROPERTY> _setter;

		public SetPropertyActionProvider(PropertyInfo property, Action<TYPE, PROPERTY> setter)
			: base(property)
		{
			_setter = setter;
		}

		protected override Type ChildActionDef
		{
			get { return typeof(SetPropertyActionForChildClass<,>); }
		}

		protected override Type ParentActionDef
		{
			get { return typeof(SetPropertyActionForBaseClass<,>); }
		}

		protected override Type ExpectedType
		{
			get { return typeof(ISetPropertyAction<TYPE, PROPERTY>); }
		}

		protected override IAction BuildAction()
		{
			return new SetPropertyAction<TYPE, PROPERTY>(_setter, property);
		}
	}
}

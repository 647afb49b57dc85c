/*
 * Provides the get-property action for one property of TYPE. BuildAction pairs the supplied getter
 * delegate with the property, and the three overrides give the base provider the open generic
 * definitions for the child- and base-class wrappers and the interface a result must implement.
 */
using System;
using System.Reflection;
using SolmeTix.Actions.PropertyAccess;

namespace SolmeTix.Actions.PropertyAccess
{
    internal class GetPropertyActionProvider<TYPE, PROPERTY> : PropertyAccessActionProvider<TYPE, PROPERTY>
    {
        private Func<TYPE, PROPERTY> _getter;

        public GetPropertyActionProvider(PropertyInfo property, Func<TYPE, PROPERTY> getter)
            : base(property)
        {
            _getter = getter;
        }
        
        protected override Type ChildActionDef
        {
            get { return typeof(GetPropertyActionForChildClass<,>); }
        }

        protected override Type ParentActionDef
        {
            get { return typeof(GetPropertyActionForBaseClass<,>); }
        }

        protected override Type ExpectedType
        {
            get { return typeof(IGetPropertyAction<TYPE, PROPERTY>); }
        }

        protected override IAction BuildAction()
        {
            return new GetPropertyAction<TYPE, PROPERTY>(_getter, property);
        }
    }
}

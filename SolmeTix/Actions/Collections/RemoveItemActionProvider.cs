/*
 * Supplies the remove-item variants to the shared ChangeCollectionActionProvider: the generic
 * definitions for the child-class and base-class actions, the interface a resulting action must
 * implement, and a direct RemoveCollectionItemAction built from the property.
 */
using SolmeTix.Utils;
using System;
using System.Reflection;

namespace SolmeTix.Actions.Collections
{
    class RemoveItemActionProvider<TYPE, ITEM> : ChangeCollectionActionProvider<TYPE, ITEM>
    {
        public RemoveItemActionProvider(PropertyInfo property)
            : base(property)
        { }

        protected override Type ChildActionDef
        {
            get { return typeof(RemoveCollectionItemActionForChildClass<,>); }
        }

        protected override Type ParentActionDef
        {
            get { return typeof(RemoveCollectionItemActionForBaseClass<,>); }
        }

        protected override Type ExpectedType
        {
            get { return typeof(IRemoveCollectionItemAction<TYPE, ITEM>); }
        }

        protected override IAction BuildAction()
        {
            return new RemoveCollectionItemAction<TYPE, ITEM>(property);
		}
	}
}

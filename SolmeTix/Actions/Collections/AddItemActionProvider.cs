/*
 * Supplies the add-item parts that ChangeCollectionActionProvider reads through overrides: the
 * open generic action types for child and base classes, the interface a built action must
 * implement, and the default AddCollectionItemAction built from the stored property.
 */
using System;
using System.Reflection;

namespace SolmeTix.Actions.Collections
{
    internal class AddItemActionProvider<TYPE, ITEM> : ChangeCollectionActionProvider<TYPE, ITEM>
    {
        #region Override
        protected override Type ChildActionDef
        {
          get { return typeof (AddCollectionItemActionForChildClass<,>); }
        }

        protected override Type ParentActionDef
        {
          get { return typeof (AddCollectionItemActionForBaseClass<,>); }
        }

        protected override Type ExpectedType
        {
            get { return typeof(IAddCollectionItemAction<TYPE, ITEM>); }
        }

        protected override IAction BuildAction()
        {
            return new AddCollectionItemAction<TYPE, ITEM>(property);
        }
        #endregion

        #region Constructor

        public AddItemActionProvider(PropertyInfo property) : base(property) { }
        #endregion
    }
}

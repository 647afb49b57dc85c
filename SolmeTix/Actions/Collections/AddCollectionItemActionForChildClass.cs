/*
 * Routes adding an item to a collection property declared on TYPE to the add action registered for
 * a concrete type T. WrapperType gives the base class the open AddItemActionWrapper<> definition.
 * AddItemCore forwards the collection, index and item through _wrapper, cast to
 * IAddItemActionWrapper, to the IAddCollectionItemAction<T, ITEM> found by property name.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
    [SkipTuning]
    internal class AddCollectionItemActionForChildClass<TYPE, ITEM> : ChangeCollectionActionForChildClass<TYPE, ITEM>, IAddCollectionItemAction<TYPE, ITEM>
    {
        public AddCollectionItemActionForChildClass(string propertyName)
            : base(propertyName)
        {

        }

        protected override System.Type WrapperType
        {
            get { return typeof(AddItemActionWrapper<>); }
        }

        bool IAddCollectionItemAction<TYPE, ITEM>.AddItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
        {
            return (_wrapper as IAddItemActionWrapper).AddItemCore(collection, index, item);
        }

        protected interface IAddItemActionWrapper : IActionWrapper
        {
            bool AddItemCore(IEnumerable<ITEM> collection, int index, ITEM item);
        }

        private class AddItemActionWrapper<T> : ActionWrapper<T>, IAddItemActionWrapper
        {
            /// <summary>
            /// The typed add action is looked up once, when the wrapper is built, under the same
            /// property name.
            /// </summary>
            public AddItemActionWrapper(IActionManager actionManager, string propertyName)
                : base(actionManager.GetAction<IAddCollectionItemAction<T, ITEM>>(propertyName))
            {

            }

            public bool AddItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
            {
                return (_action as IAddCollectionItemAction<T, ITEM>).AddItemCore(collection, index, item);
            }
        }
    }
}

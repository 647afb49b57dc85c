/*
 * A remove-item action for a collection property declared on TYPE that forwards each removal to
 * another remove action through a wrapper. WrapperType gives the open generic wrapper. Its type
 * argument T picks which IRemoveCollectionItemAction<T, ITEM> the wrapper looks up by property
 * name when it is constructed. RemoveItemCore casts the inherited _wrapper to
 * IRemoveItemActionWrapper and passes collection, index and item through unchanged.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
    [SkipTuning]
    class RemoveCollectionItemActionForChildClass<TYPE, ITEM> : ChangeCollectionActionForChildClass<TYPE, ITEM>, IRemoveCollectionItemAction<TYPE, ITEM>
    {
        public RemoveCollectionItemActionForChildClass(string  propertyName)
            : base(propertyName)
        {
        }

        protected override Type WrapperType
        {
            get
            {
                // An open generic type with one parameter, T, the type whose remove action the
                // wrapper fetches.
                return typeof(RemoveItemActionWrapper<>);
            }
        }

        bool IRemoveCollectionItemAction<TYPE,ITEM>.RemoveItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
        {
            // If _wrapper does not implement IRemoveItemActionWrapper, the cast throws
            // InvalidCastException.
            return ((IRemoveItemActionWrapper)_wrapper).RemoveItemCore(collection, index, item);
        }

        protected interface IRemoveItemActionWrapper : IActionWrapper
        {
            bool RemoveItemCore(IEnumerable<ITEM> collection, int index, ITEM item);
        }

        class RemoveItemActionWrapper<T> : ActionWrapper<T>, IRemoveItemActionWrapper
        {
            public RemoveItemActionWrapper(IActionManager actionManager, string propertyName)
                : base(actionManager.GetAction<IRemoveCollectionItemAction<T, ITEM>>(propertyName))
            {
            }

            public bool RemoveItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
            {
                return ((IRemoveCollectionItemAction<T,ITEM>)_action).RemoveItemCore(collection, index, item);
            }
        }
    }
}

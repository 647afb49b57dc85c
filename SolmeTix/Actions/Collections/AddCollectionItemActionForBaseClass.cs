/*
 * Adds an item to a collection by forwarding the call to the add action of the collection owner's
 * runtime type. The interface's AddItemCore reads the owner from the collection and asks the base
 * class for a wrapper matching that type. The wrapper resolves IAddCollectionItemAction for that
 * type and property name from the action manager, then calls its AddItemCore.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Validation;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
	[SkipTuning]
	internal class AddCollectionItemActionForBaseClass<TYPE, ITEM> : ChangeCollectionActionForBaseClass<TYPE, ITEM>, IAddCollectionItemAction<TYPE, ITEM>
	{	
		private class AddItemActionWrapper<T> : ActionWrapper<T>, IAddItemActionWrapper
			where T : TYPE
		{
			public AddItemActionWrapper(IActionManager actionManager, string propertyName)
				: base(actionManager.GetAction<IAddCollectionItemAction<T, ITEM>>(propertyName))
			{		
			}

			#region IAddItemActionWrapper Members

			public bool AddItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
			{
				return ((IAddCollectionItemAction<T, ITEM>)_action).AddItemCore(collection, index, item);
			}

			#endregion
		}

		protected interface IAddItemActionWrapper : IActionWrapper
		{
			bool AddItemCore(IEnumerable<ITEM> collection, int index, ITEM item);
		}

		public AddCollectionItemActionForBaseClass(string propertyName)
			: base(propertyName)
		{

		}

		protected override Type WrapperType
		{
			get { return typeof(AddItemActionWrapper<>); }
		}

		#region IAddCollectionItemAction<TYPE,ITEM> Members

		bool IAddCollectionItemAction<TYPE, ITEM>.AddItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
		{
			// The collection must implement IAggregatedCollection<ITEM>. The runtime type of its
			// Owner, not TYPE, decides which wrapper handles the call.
			var childType = (collection as IAggregatedCollection<ITEM>).Owner.GetType();
			return ((IAddItemActionWrapper)GetWrapper(childType)).AddItemCore(collection, index, item);
		}

		#endregion
	}
}

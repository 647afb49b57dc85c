/*
 * Resolves the remove action lazily. The first call to RemoveItem looks the action up by property
 * name, replaces the delegate with one that executes that action directly, and forwards the call.
 * Later calls skip the lookup.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
	internal class RemoverLoader<TYPE, ITEM>
	{
		string propertyName;

        public Func<IEnumerable<ITEM>, int, ITEM, bool> RemoveItem;

		public RemoverLoader(string propertyName, IActionManager actionManager)
		{
			this.propertyName = propertyName;
			RemoveItem = (collection, index, item) =>
				{
					var action = actionManager.GetAction<IRemoveCollectionItemAction<TYPE, ITEM>>(propertyName);
					RemoveItem = (collection_, index_, item_) =>
						action.Execute(new ChangeCollectionActionArgs<TYPE, ITEM>((IAggregatedCollection<ITEM>)collection_, index_, item_));
					return RemoveItem(collection, index, item);
				};
		}
	}

}

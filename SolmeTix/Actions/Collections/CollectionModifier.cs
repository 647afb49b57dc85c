/*
 * Routes add, remove, insert and remove-at requests on an aggregated collection to add and remove
 * actions looked up by property name from `ActionManager.Current`. Each action is resolved on
 * first use and then cached by replacing the getter delegate with one that returns the stored
 * action. `ActionManager.ProviderChanged` restores the lookup delegates through `ResetActions`, so
 * the next call resolves against the new provider. `AddItem` and `RemoveItem` pass index -1;
 * `InsertItem` and `RemoveItemAt` pass the caller's index.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections {
	public class CollectionModifier<TYPE, ITEM> : IAggregatedCollectionModifier<ITEM> {
		private string _propertyName;
		private Func<IAddCollectionItemAction<TYPE, ITEM>> _getAddAction;
		private Func<IRemoveCollectionItemAction<TYPE, ITEM>> _getRemoveAction;

		public CollectionModifier (string propertyName, IActionManager actionManager) {
			_propertyName = propertyName;
			ResetActions();
			ActionManager.ProviderChanged += ResetActions;
		}
		
		private void ResetActions() {
			_getAddAction = GetDefaultAddAction;
			_getRemoveAction = GetDefaultRemoveAction;
		}

		/// <summary>
		/// The first call fetches the action and swaps `_getAddAction` for a closure over it, so
		/// later calls skip the lookup until `ResetActions` runs again; `GetDefaultRemoveAction`
		/// works the same way.
		/// </summary>
		private IAddCollectionItemAction<TYPE, ITEM> GetDefaultAddAction() {
			var addAction = ActionManager.Current.GetAction<IAddCollectionItemAction<TYPE, ITEM>>(_propertyName);
			_getAddAction = () => addAction;
			return addAction;
		}

		private IRemoveCollectionItemAction<TYPE, ITEM> GetDefaultRemoveAction() {
			var removeAction = ActionManager.Current.GetAction<IRemoveCollectionItemAction<TYPE, ITEM>>(_propertyName);
			_getRemoveAction = () => removeAction;
			return removeAction;
		}

		bool IAggregatedCollectionModifier<ITEM>.AddItem (IAggregatedCollection<ITEM> collection, ITEM item) {
			return _getAddAction.Invoke().Execute(new ChangeCollectionActionArgs<TYPE, ITEM>(collection, -1, item));
		}

		bool IAggregatedCollectionModifier<ITEM>.RemoveItem (IAggregatedCollection<ITEM> collection, ITEM item) {
			return _getRemoveAction.Invoke().Execute(new ChangeCollectionActionArgs<TYPE, ITEM>(collection, -1, item));
		}

		bool IAggregatedCollectionModifier<ITEM>.InsertItem (IAggregatedList<ITEM> list, int index, ITEM item) {
			return _getAddAction.Invoke().Execute(new ChangeCollectionActionArgs<TYPE, ITEM>(list, index, item));
		}

		bool IAggregatedCollectionModifier<ITEM>.RemoveItemAt (IAggregatedList<ITEM> list, int index) {
			// An out-of-range index returns false before `list[index]` is read; for example, Count
			// 3 with index 3 gives false.
			if(index < 0 || index >= list.Count) {
				return false;
			}
			return _getRemoveAction.Invoke().Execute(new ChangeCollectionActionArgs<TYPE, ITEM>(list, index, list[index]));
		}
	}
}

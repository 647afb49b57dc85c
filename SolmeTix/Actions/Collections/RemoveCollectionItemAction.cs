using System;
using System.Collections.Generic;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
	/// <summary>
	/// Описывает действие, выполняемое над коллекцией или свойством коллекции,
	/// которое предполагает удаление указанного элемента в коллекции.
	/// </summary>
	/// <typeparam name="ITEM">Тип элементов в коллекции.</typeparam>
	class RemoveCollectionItemAction<TYPE, ITEM>
		: ChangeCollectionAction<TYPE, ITEM>, IRemoveCollectionItemAction<TYPE, ITEM>
	{
		private static Func<IAggregatedCollection<ITEM>, Int32, ITEM, Boolean> va;

		/// <summary>
		/// Создает экземпляр класса, типизированного указанными параметрами.
		/// </summary>
		public RemoveCollectionItemAction(PropertyInfo property)
			: base((collection, index, item) => {
				// A negative index means removal by value.
				if (index < 0)
					// Удаление через метод remove.
					return collection.RemoveItem(item);

				// Indexed removal needs IAggregatedList. Other collections remove by value and
				// ignore the index.
				IAggregatedList<ITEM> list = collection as IAggregatedList<ITEM>;
				if (list == null)
					// Коллекция не имеет индексации.
					return collection.RemoveItem(item);

				return list.RemoveItemAt(index);
			}, property) { }

		/// <summary>
		/// Реализует <see cref="IRemoveCollectionItemAction.RemoveItem"/>.
		/// </summary>
		public Boolean RemoveItemCore(IEnumerable<ITEM> collection, int index, ITEM item) {
			// Only aggregated collections are supported; any other enumerable throws
			// NotSupportedException.
			IAggregatedCollection<ITEM> aggregatedCollection = collection as IAggregatedCollection<ITEM>;
			if (aggregatedCollection != null)
				return ActionCore(aggregatedCollection, index, item);

			throw new NotSupportedException();
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
	/// <summary>
	/// AggregatedOrderedSet
	/// </summary>
	public class AggregatedOrderedSet<ITEM> : IAggregatedList<ITEM>, IAggregatableCollection<ITEM>, INotifyCollectionChangedEx, INotifyCollectionChanged
	{
		/// <summary>
		/// Collection modifier
		/// </summary>
		protected IAggregatedCollectionModifier<ITEM> CollectionModifier { get; private set; }
		/// <summary>
		/// Collection owner
		/// </summary>
		public object Owner { get; private set; }
		#region constructors
		/// <summary>
		/// AggregatedOrderedSet ctor
		/// </summary>
		public AggregatedOrderedSet()
			: this(null, null, null)
		{
		}
		/// <summary>
		/// AggregatedOrderedSet ctor
		/// </summary>
		/// <param name="original"></param>
		public AggregatedOrderedSet(IList<ITEM> original)
			: this(null, null, original)
		{
		}
		/// <summary>
		/// AggregatedOrderedSet ctor
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="modifier"></param>
		public AggregatedOrderedSet(object owner, IAggregatedCollectionModifier<ITEM> modifier)
			: this(owner, modifier, null)
		{
		}
		/// <summary>
		/// AggregatedOrderedSet ctor
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="modifier"></param>
		/// <param name="original"></param>
		public AggregatedOrderedSet(object owner, IAggregatedCollectionModifier<ITEM> modifier, IList<ITEM> original)
		{
			Owner = owner;
			CollectionModifier = modifier;
			if (original == null)
				original = new List<ITEM>();
			// The original list is passed to the OrderedSet, which holds the items. Whether
			// duplicates in it are dropped depends on OrderedSet.
			innerSet = new OrderedSet<ITEM>(original);
		}
		#endregion

		/// <summary>
		/// Inserts item
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool InsertItem(int index, ITEM item)
		{
			return innerSet.Insert(index, item);
		}
		/// <summary>
		/// Removes item at
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public bool RemoveItemAt(int index)
		{
			// Always reports success. An out-of-range index surfaces only as whatever
			// OrderedSet.RemoveAt throws.
			innerSet.RemoveAt(index);
			return true;
		}

		/// <summary>
		/// Inner collection
		/// </summary>
		public ICollection<ITEM> Inner
		{
			get { return innerSet; }
		}

		/// <summary>
		/// Physically adds item
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool AddItem(ITEM item)
		{
			return innerSet.Add(item);
		}

		/// <summary>
		/// Physically remove item
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool RemoveItem(ITEM item)
		{
			return innerSet.Remove(item);
		}

		/// <summary>
		/// Adds item
		/// </summary>
		/// <param name="item"></param>
		public virtual void Add(ITEM item)
		{
			CollectionModifier.AddItem(this, item);
		}
		/// <summary>
		/// Removes all items
		/// </summary>
		public void Clear()
		{
			// Items are copied first because each Remove changes the inner set through the
			// modifier, and enumerating the live set while it changes would fail.
			List<ITEM> items = new List<ITEM>(innerSet);
			for (int i = 0; i < items.Count; i++)
				Remove(items[i]);
		}
		/// <summary>
		/// Checks wether the item is in collection
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(ITEM item)
		{
			return innerSet.Contains(item);
		}
		/// <summary>
		/// Copies collection into array
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayIndex"></param>
		public void CopyTo(ITEM[] array, int arrayIndex)
		{
			innerSet.CopyTo(array, arrayIndex);
		}
		/// <summary>
		/// Collection size
		/// </summary>
		public int Count
		{
			get { return innerSet.Count; }
		}
		/// <summary>
		/// Is collection read-only
		/// </summary>
		public bool IsReadOnly
		{
			get { return innerSet.IsReadOnly; }
		}
		/// <summary>
		/// Removes item
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public virtual bool Remove(ITEM item)
		{
			return CollectionModifier.RemoveItem(this, item);
		}
		/// <summary>
		/// Returns items' enumerator
		/// </summary>
		/// <returns></returns>
		public IEnumerator<ITEM> GetEnumerator()
		{
			return innerSet.GetEnumerator();
		}
		/// <summary>
		/// Returns items' enumerator
		/// </summary>
		/// <returns></returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return innerSet.GetEnumerator();
		}
		/// <summary>
		/// Returns item by index
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int IndexOf(ITEM item)
		{
			return innerSet.IndexOf(item);
		}
		/// <summary>
		/// Inserts item by index
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		public void Insert(int index, ITEM item)
		{
			CollectionModifier.InsertItem(this, index, item);
		}
		/// <summary>
		/// Removes item at
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			CollectionModifier.RemoveItemAt(this, index);
		}
		/// <summary>
		/// Returns item by index.
		/// Task remove at &amp; insert at if value assigned.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ITEM this[int index]
		{
			get { return innerSet[index]; }
			set
			{
				// Assigning by index is a remove followed by an insert, so listeners see two
				// changes, not a replace. For example, setting [2] on a set of 5 removes item 2
				// and inserts the new value at 2.
				RemoveAt(index);
				Insert(index, value);
			}
		}

		#region IAggregatableCollection<ITEM> Members
		bool IAggregatableCollection<ITEM>.IsAggregated
		{
			get { return CollectionModifier != null; }
		}
		void IAggregatableCollection<ITEM>.Aggregate(object owner, IAggregatedCollectionModifier<ITEM> modifier)
		{
			Owner = owner;
			CollectionModifier = modifier;
		}
		#endregion

		#region INotifyCollectionChangedEx Members
		/// <summary>
		/// Raised from outside, by whoever performs the change, such as the modifier. The set
		/// itself never raises it in its own mutators.
		/// </summary>
		void INotifyCollectionChangedEx.FireCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
		{
			if (_collectionChangedHandler != null)
				_collectionChangedHandler(this, new NotifyCollectionChangedEventArgs(action, item, index));
		}
		NotifyCollectionChangedEventHandler _collectionChangedHandler;
		event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
		{
			add { _collectionChangedHandler += value; }
			remove { _collectionChangedHandler -= value; }
		}
		#endregion

		/// <summary>
		/// Returns string representation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return innerSet.ToString();
		}

		#region Fields
		/// <summary>
		/// Inner OrderedSet
		/// </summary>
		protected OrderedSet<ITEM> innerSet;
		#endregion
	}
}

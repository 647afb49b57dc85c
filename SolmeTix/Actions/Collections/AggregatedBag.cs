/*
 * Collection whose public mutators never edit the backing list themselves. Add, Insert, Remove,
 * RemoveAt, Clear and the indexer setter ask CollectionModifier for the change, and only the
 * explicit IAggregatedList and IAggregatedCollection members edit innerList. Reads go straight to
 * innerList. The mutators need a non-null modifier, set by a constructor or later by Aggregate,
 * and IsAggregated reports whether one is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace SolmeTix.Actions.Collections
{
	public class AggregatedBag<ITEM> : IAggregatedList<ITEM>, IAggregatableCollection<ITEM>, INotifyCollectionChangedEx
	{
		public object Owner { get; private set; }
		protected IList<ITEM> innerList;
		protected IAggregatedCollectionModifier<ITEM> CollectionModifier { get; private set; }

		public AggregatedBag() : this(null, null, null) { } 

		public AggregatedBag(IList<ITEM> original) : this(null, null, original) { } 
		public AggregatedBag(object owner, IAggregatedCollectionModifier<ITEM> modifier) : this(owner, modifier, null) { }

		public AggregatedBag(object owner, IAggregatedCollectionModifier<ITEM> modifier, IList<ITEM> original)
		{
			this.Owner = owner;
			CollectionModifier = modifier;
			// The given list is kept, not copied, so outside changes to it show through.
			if (original == null)
				original = new List<ITEM>();
			this.innerList = original;
		}

		public void Add(ITEM item)
		{
			CollectionModifier.InsertItem(this, Count, item);
		}

		public void Clear()
		{
			// The list is copied first because each Remove changes innerList while the loop runs.
			var list = new List<ITEM>(innerList);
			for (int i = 0; i < list.Count; i++)
				Remove(list[i]);
		}

		public bool Contains(ITEM item)
		{
			return innerList.Contains(item);
		}

		public void CopyTo(ITEM[] array, int arrayIndex)
		{
			innerList.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return innerList.Count; }
		}

		public bool IsReadOnly
		{
			get { return innerList.IsReadOnly; }
		}

		public bool Remove(ITEM item)
		{
			// An item not in the list gives IndexOf -1, which is passed on unchanged.
			return CollectionModifier.RemoveItemAt(this, IndexOf(item));
		}

		public int IndexOf(ITEM item)
		{
			return innerList.IndexOf(item);
		}

		public void Insert(int index, ITEM item)
		{
			CollectionModifier.InsertItem(this, index, item);
		}

		public void RemoveAt(int index)
		{
			CollectionModifier.RemoveItemAt(this, index);
		}

		public ITEM this[int index]
		{
			get
			{
				return innerList[index];
			}
			set
			{
				// The new value is inserted before the old one is removed: for [a, b, c], this[1]
				// = x gives [a, x, b, c], then removing index 2 leaves [a, x, c].
				Insert(index, value);
				RemoveAt(index + 1);
			}
		}

		public IEnumerator<ITEM> GetEnumerator()
		{
			return innerList.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return innerList.GetEnumerator();
		}

		protected virtual bool AddItem(ITEM item)
		{
			// Duplicates are refused here, though InsertItem does not check for them.
			if (innerList.Contains(item))
				return false;
			innerList.Add(item);
			return true;
		}

		protected virtual bool RemoveItem(ITEM item)
		{
			return innerList.Remove(item);
		}

		bool IAggregatedList<ITEM>.InsertItem(int index, ITEM item)
		{
			// Indexes 0 through Count are accepted, and Count appends.
			if (index < 0 || index > innerList.Count)
				return false;
			innerList.Insert(index, item);
			return true;
		}

		bool IAggregatedList<ITEM>.RemoveItemAt(int index)
		{
			// There is no range check here, so innerList's own RemoveAt decides what happens on a
			// bad index.
			innerList.RemoveAt(index);
			return true;
		}

		bool IAggregatedCollection<ITEM>.AddItem(ITEM item)
		{
			return AddItem(item);
		}

		bool IAggregatedCollection<ITEM>.RemoveItem(ITEM item)
		{
			return RemoveItem(item);
		}

		bool IAggregatableCollection<ITEM>.IsAggregated
		{
			get { return CollectionModifier != null; }
		}

		void IAggregatableCollection<ITEM>.Aggregate(object owner, IAggregatedCollectionModifier<ITEM> modifier)
		{
			Owner = owner;
			CollectionModifier = modifier;
		}

		public override string ToString()
		{
			return innerList.ToString();
		}

		private NotifyCollectionChangedEventHandler _collectionChangedHandler;
		/// <summary>
		/// None of this class's members call it, and the handler is copied to a local before the
		/// null check.
		/// </summary>
		void INotifyCollectionChangedEx.FireCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
		{
			var handler = _collectionChangedHandler;
			if (handler != null)
				handler(this, new NotifyCollectionChangedEventArgs(action, item, index));
		}

		event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
		{
			add { _collectionChangedHandler += value; }
			remove { _collectionChangedHandler -= value; }
		}

		ICollection<ITEM> IAggregatedCollection<ITEM>.Inner
		{
			get
			{
				return innerList;
			}
		}
	}
}

/*
 * A set-like collection whose items live in an inner ICollection, a new HashSet when none is
 * given. Public Add and Remove do not touch that store; they hand the set and the item to an
 * IAggregatedCollectionModifier. The explicit IAggregatedCollection members AddItem, RemoveItem
 * and Inner expose direct operations on the store. Owner and modifier come from the constructor or
 * later from IAggregatableCollection.Aggregate, and Add or Remove need a modifier to be set first.
 * Reads go straight to the inner store. CollectionChanged is raised only when
 * FireCollectionChanged is called through INotifyCollectionChangedEx.
 */
using System.Collections.Specialized;

namespace SolmeTix.Actions.Collections {
    using System.Collections;
    using System.Collections.Generic;
    using SolmeTix.Actions.Collections;
using System;

    public class AggregatedSet<ITEM> : IAggregatedCollection<ITEM>, IAggregatableCollection<ITEM>, INotifyCollectionChangedEx, INotifyCollectionChanged {
        protected ICollection<ITEM> innerCollection;

        protected IAggregatedCollectionModifier<ITEM> CollectionModifier { get; private set; }

        public object Owner { get; private set; }

        public AggregatedSet() : this(null, null, null) { 
        }

        public AggregatedSet(ICollection<ITEM> original) : this(null, null, original) { 
        }

        public AggregatedSet(object owner, IAggregatedCollectionModifier<ITEM> modifier) : this(owner, modifier, null) {
        }

        public AggregatedSet(
            object owner, 
            IAggregatedCollectionModifier<ITEM> modifier, 
            ICollection<ITEM> original) {
            
            this.Owner = owner;
            this.CollectionModifier = modifier;
            // With the default HashSet store, duplicates are also refused by the store itself.
            if (original == null) {
                original = new HashSet<ITEM>();
            }
            this.innerCollection = original;
        }

        /// <summary>
        /// Returns false and leaves the store unchanged when the item is already present (adding 3
        /// to {3} gives false), even when the constructor was given a list-backed store.
        /// </summary>
        protected virtual bool AddItem(ITEM item) {
            if (this.innerCollection.Contains(item)) {
                return false;
            }
            this.innerCollection.Add(item);
            return true;
        }

        protected virtual bool RemoveItem(ITEM item) {
            return this.innerCollection.Remove(item);
        }

        bool IAggregatedCollection<ITEM>.AddItem(ITEM item) {
            return this.AddItem(item);
        }

        bool IAggregatedCollection<ITEM>.RemoveItem(ITEM item) {
            return this.RemoveItem(item);
        }

        public virtual void Add(ITEM item) {
            this.CollectionModifier.AddItem(this, item);
        }

        public void Clear() {
            // Takes a snapshot first, because removing items while enumerating innerCollection
            // itself would invalidate the enumerator.
            var list = new List<ITEM>(this.innerCollection);
            for (var i = 0; i < list.Count; i++) {
                this.Remove(list[i]);
            }
        }

        public bool Contains(ITEM item) {
            return this.innerCollection.Contains(item);
        }

        public void CopyTo(ITEM[] array, int arrayIndex) {
            this.innerCollection.CopyTo(array, arrayIndex);
        }

        public int Count {
            get {
                return this.innerCollection.Count;
            }
        }

        /// <summary>
        /// Reflects only the inner store; it does not depend on whether a modifier is set.
        /// </summary>
        public bool IsReadOnly {
            get {
                return this.innerCollection.IsReadOnly;
            }
        }

        public virtual bool Remove(ITEM item) {
            return this.CollectionModifier.RemoveItem(this, item);
        }

        public IEnumerator<ITEM> GetEnumerator() {
            return this.innerCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.innerCollection.GetEnumerator();
        }

        bool IAggregatableCollection<ITEM>.IsAggregated {
            get {
                // Aggregation means a modifier is present; an Owner on its own does not count.
                return this.CollectionModifier != null;
            }
        }

        void IAggregatableCollection<ITEM>.Aggregate(object owner, IAggregatedCollectionModifier<ITEM> modifier) {
            // Overwrites any earlier owner and modifier without checking IsAggregated; the
            // adapt-collection interceptor checks that before calling.
            this.Owner = owner;
            this.CollectionModifier = modifier;
        }

        public override string ToString() {
            return this.innerCollection.ToString();
        }

        void INotifyCollectionChangedEx.FireCollectionChanged(
            NotifyCollectionChangedAction action, object item, int index) {

            // Copying the handler to a local keeps a subscriber that detaches between the null
            // check and the call from causing a null invocation.
            var handler = this._collectionChangedHandler;
            if (handler != null) {
                handler(this, new NotifyCollectionChangedEventArgs(action, item, index));
            }
        }

        /// <summary>
        /// Backing field for the explicitly implemented CollectionChanged event.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChangedHandler;

        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged {
            add { this._collectionChangedHandler += value; }
            remove { this._collectionChangedHandler -= value; }
        }

        ICollection<ITEM> IAggregatedCollection<ITEM>.Inner {
            get { return this.innerCollection; }
        }
    }
}

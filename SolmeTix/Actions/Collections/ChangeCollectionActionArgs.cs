/*
 * Carries one collection change: the collection, the position and the item, plus the collection's
 * owner cast to TYPE. Items returns them in the order owner, item, collection, index.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections {
    public class ChangeCollectionActionArgs<TYPE, ITEM> : ITuple {
        public readonly IAggregatedCollection<ITEM> Collection;
        public readonly int Index;
        public readonly ITEM Item;

        /// <summary>
        /// Owner is read from the collection on each access and not stored, so the cast throws
        /// whenever the collection's owner is not a TYPE.
        /// </summary>
        public TYPE Owner {
            get { return (TYPE)Collection.Owner; }
        }

        public ChangeCollectionActionArgs(IAggregatedCollection<ITEM> collection, int index, ITEM item) {
            Collection = collection;
            Item = item;
            Index = index;
        }

        public object[] Items {
            get {
                return new object[] { Owner, Item, Collection, Index };
            }
        }

    }
}

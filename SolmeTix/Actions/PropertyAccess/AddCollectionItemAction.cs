/*
 * Adds an item to a collection held by a property. The item is inserted at the given index only
 * when the index is non-negative and the collection is an IAggregatedList. In every other case it
 * is appended. AddItemCore accepts only IAggregatedCollection instances and throws
 * NotSupportedException for any other collection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
   internal class AddCollectionItemAction<TYPE, ITEM> : ChangeCollectionAction<TYPE, ITEM>, IAddCollectionItemAction<TYPE, ITEM>
   {
      public AddCollectionItemAction(PropertyInfo property)
         : base((collection, index, item) =>
         {
            // A negative index means append, so callers pass -1 when position does not matter.
            if (index < 0)
            {
               return collection.AddItem(item);
            }
            else
            {
               var list = collection as IAggregatedList<ITEM>;
               // A collection without positions ignores the index and appends instead.
               if (list == null)
                  return collection.AddItem(item);
               else
                  return list.InsertItem(index, item);
            }
         }, property)
      {
      }

      public bool AddItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
      {
         var aggregatedCollection = collection as IAggregatedCollection<ITEM>;
         if(aggregatedCollection != null)
            return this.ActionCore(aggregatedCollection, index, item);
         throw new NotSupportedException();
      }
   }
}

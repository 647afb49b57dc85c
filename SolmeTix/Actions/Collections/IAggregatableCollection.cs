using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
    /// <summary>
    /// Represents an editable collection that must syncronize all changes made to it 
    /// with all collections containing the same logical items.
    /// 
    /// Should implement IEnumerable, IList or ICollection depenting on relaization
    /// </summary>
    public interface IAggregatableCollection<ITEM>
    {
        /// <summary>
        /// Once true, further Aggregate calls are skipped by callers.
        /// </summary>
        bool IsAggregated { get; }
        /// <summary>
        /// Routes later changes through the modifier so linked collections stay in sync.
        /// </summary>
        void Aggregate(object entity, IAggregatedCollectionModifier<ITEM> modifier);
    }
}

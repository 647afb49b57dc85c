/*
 * Holds the entity mapping a member refers to; the member counts as a reference exactly when that
 * mapping is set.
 */
using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
    public sealed class ReferenceMemberParam : MemberParameter
    {
        public bool IsReference { get { return ReferencedEntity != null; } }

        public EntityMapping ReferencedEntity
        {
            get;
            set;
        }
    }
}

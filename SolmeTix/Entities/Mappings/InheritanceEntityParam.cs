/*
 * Holds an entity mapping's inheritance settings: the base entity as a string and whether the
 * entity is abstract.
 */
using SolmeTix.Utils;

namespace SolmeTix.Entities.Mappings
{
    public sealed class InheritanceEntityParam : EntityParameter
    {
        public string BaseEntity { get; set; }
        public bool IsAbstract { get; set; }
    }
}

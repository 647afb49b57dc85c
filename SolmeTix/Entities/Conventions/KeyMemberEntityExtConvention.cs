/*
 * Picks the key member of an entity mapping by name. The first member, in GetMembers order, whose
 * lower-cased name is id or uid (so UID matches) becomes the key with automatic generation. With
 * no match, ext is left unchanged.
 */
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities.Conventions
{
    internal class KeyMemberEntityExtConvention : MappingConvention<KeyMemberEntityParam>
    {
        public override void Apply(KeyMemberEntityParam ext)
        {
            EntityMapping map = ext.Owner;
            foreach (var item in map.GetMembers())
            {
                var lowerName = item.MemberName.ToLower();
                if (lowerName == "id" || lowerName == "uid")
                {
                    ext.KeyMember = item;
                    ext.KeyGenerationMode = KeyGenerationMode.Auto;
                    break;
                }
            }
        }
    }
}

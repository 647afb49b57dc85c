/*
 * Member parameter carrying a type converter for a mapped member.
 */
namespace SolmeTix.Entities.Mappings
{
    public sealed class TypeConverterMemberParam : MemberParameter
    {
        public IMemberTypeConverter Converter { get; set; }
    }
}

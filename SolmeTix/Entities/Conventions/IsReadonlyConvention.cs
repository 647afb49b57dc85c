/*
 * Sets a member's IsReadonly flag from the Calculated attribute and its IsGenerated flag from the
 * Generated attribute, ignoring inherited attributes.
 */
using System;
using System.Reflection;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities.Conventions {
    internal class IsReadonlyConvention : MappingConvention<MemberAccessorMemberParam> {
        public override void Apply(MemberAccessorMemberParam param) {
            var member = param.Owner;
            param.IsReadonly = member.Member.GetCustomAttribute<CalculatedAttribute>(false) != null;
            param.IsGenerated = member.Member.GetCustomAttribute<GeneratedAttribute>(false) != null;
        }
    }
}

using System.ComponentModel.Composition;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators.MemberGenerators
{
    internal class PropertyStartGenerator : BaseGenerator<MemberInfo, ProxyGenerationInfo>
    {
        /// <summary>
        /// Only non-indexed interface properties; indexers and class members are handled elsewhere.
        /// </summary>
        public override bool CanBuild(MemberInfo memberInfo, ProxyGenerationInfo info)
        {
            if (!memberInfo.DeclaringType.IsInterface)
                return false;

            var propertyInfo = memberInfo as PropertyInfo;
            if (propertyInfo == null)
                return false;
            if (propertyInfo.GetIndexParameters().Length > 0)
                return false;

            return true;
        }

        public override void Build(MemberInfo memberInfo, ProxyGenerationInfo info)
        {
            // The current member index is copied so the property generators work on the right
            // slot.
            ContentBuilderService.Build("PropertyGenerator", memberInfo, new PropertyGenerators.PropertyGenerationInfo
            {
                ProxyGenerationInfo = info,
                CurrentMemberIndex = info.CurrentMemberIndex
            });
        }

        public override string Context
        {
            get { return "ProxyGenerator"; }
        }
    }
}

using System.Reflection;
using SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators
{
    class ItemPropertyStartGenerator : BaseGenerator<MemberInfo, ProxyGenerationInfo>
    {
        /// <summary>
        /// Only indexers whose name the base type does not already declare, or declares abstract,
        /// are handled here; an abstract one comes through the base type's own indexer.
        /// </summary>
        public override bool CanBuild(MemberInfo memberInfo, ProxyGenerationInfo info)
        {
            var property = memberInfo as PropertyInfo;
            if (property == null)
                return false;
            if (property.GetIndexParameters().Length == 0)
                return false;
            // A name lookup on a type with overloaded indexers can throw AmbiguousMatchException.
            var baseProperty = info.BaseType.GetProperty(property.Name, AllInstanceMembers);
            if (baseProperty != null && (property.DeclaringType.IsInterface || !baseProperty.GetAccessors(true)[0].IsAbstract))
                return false;
            return true;
        }

        public override void Build(MemberInfo memberInfo, ProxyGenerationInfo info)
        {
            ContentBuilderService.Build("ItemPropertyGenerator", memberInfo, new PropertyGenerationInfo
            {
                ProxyGenerationInfo = info,
                CurrentMemberIndex = info.CurrentMemberIndex
            });
        }

        public override string Context
        {
            get
            {
                return "ProxyGenerator";
            }
        }
    }
}

/*
 * Proxy-generator step in the "ProxyGenerator" context that passes each qualifying property to the
 * content builder under the "PropertyGenerator" key. It sends a PropertyGenerationInfo that
 * carries the proxy info and its current member index.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators.MemberGenerators
{
    internal class PropertyStartGenerator : BaseGenerator<MemberInfo, ProxyGenerationInfo>
    {
        /// <summary>
        /// Only non-indexed interface properties, and abstract class properties that no interface
        /// declares; indexers and other class members are handled elsewhere.
        /// </summary>
        public override bool CanBuild(MemberInfo memberInfo, ProxyGenerationInfo info)
        {
            var propertyInfo = memberInfo as PropertyInfo;
            if (propertyInfo == null)
                return false;
            // Only the first accessor's abstractness is checked; a class property is also skipped
            // when any collected interface has a property with the same name.
            if (!memberInfo.DeclaringType.IsInterface && (!propertyInfo.GetAccessors(true)[0].IsAbstract || info.Interfaces.Any(x => x.GetProperty(propertyInfo.Name) != null)))
                return false;
            // Indexers are rejected even when they are declared on an interface.
            if (propertyInfo.GetIndexParameters().Length > 0)
                return false;

            return true;
        }

        public override void Build(MemberInfo memberInfo, ProxyGenerationInfo info)
        {
            // The member index is copied at this point, so later changes to
            // info.CurrentMemberIndex do not affect this property's generation info.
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

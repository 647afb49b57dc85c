/*
 * The entry point for methods in proxy generation. For each member that is a MethodInfo, it builds
 * a MethodGenerationInfo holding the proxy info and the current member index. It then hands the
 * method to the generators registered under the MethodGenerator context.
 */
using System.Reflection;
using SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators.MemberGenerators {
    public class MethodStartGenerator : BaseGenerator<MemberInfo, ProxyGenerationInfo> {
        public override bool CanBuild(MemberInfo memberInfo, ProxyGenerationInfo args) {
            var methodInfo = memberInfo as MethodInfo;
            if(methodInfo == null) {
                return false;
            }

            return true;
        }

        public override void Build(MemberInfo memberInfo, ProxyGenerationInfo info) {
            var generationInfo = new MethodGenerationInfo() {
                ProxyGenerationInfo = info,
                CurrentMemberIndex = info.CurrentMemberIndex,
            };
            ContentBuilderService.Build("MethodGenerator", memberInfo, generationInfo);
        }

        public override string Context => "ProxyGenerator";
    }
}

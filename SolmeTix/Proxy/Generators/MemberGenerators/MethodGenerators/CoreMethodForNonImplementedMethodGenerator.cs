/*
 * During the abstract-proxy stage, gives a method whose base type has no implementation, or only
 * an abstract one, a core method whose body throws NotImplementedException.
 */
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators
{
    class CoreMethodForNonImplementedMethodGenerator : BaseMethodGenerator
    {
        protected override GenerationStage GenerationStage
        {
            get { return GenerationStage.AbstractProxy; }
        }

        public override bool CanBuild(MethodInfo method, IMethodGenerationInfo info)
        {
            if (!base.CanBuild(method, info))
                return false;

            MethodInfo baseTypeMethod = GetBaseTypeMethodImplementation(method, info);

            return baseTypeMethod == null || baseTypeMethod.IsAbstract;
        }

        public override void Build(MethodInfo method, IMethodGenerationInfo info)
        {
            Parameter[] parameters = Helper.GetMethodParameters(method);
            // The core method keeps the original return type and parameters, so calls to it match
            // the proxied signature.
            info.CoreMethod = info.ProxyGenerationInfo.ProxyTypeBuilder.Define(
                new Method(this.GetCoreMethodName(method, info)).Internal().Protected().Virtual()
                .Returns(method.ReturnType).WithParameters(parameters).WithBody(il =>
                    {
                        // The stored NotImplementedException constructor builds the exception and
                        // throw ends the body, so no return value or ret is emitted, even for
                        // non-void methods.
                        il.Emit(OpCodes.Newobj, ProxyGenerationInfo.NotImplementedExceptionCtor);
                        il.Emit(OpCodes.Throw);
                    }));
        }
    }
}

/*
 * Produces the core method that proxy members call so that the base type's own implementation
 * still runs. CanBuild and Build each look up the base implementation separately, and Build stores
 * the defined method in info.CoreMethod. The interface implementation generator runs after this
 * one and calls that stored method.
 */
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators
{
    /// <summary>
    /// Applies when the base type has a concrete implementation. It emits a protected internal
    /// virtual core method that calls the base method directly.
    /// </summary>
    internal class CoreMethodForImplementedMethodGenerator : BaseMethodGenerator
    {
        protected override GenerationStage GenerationStage
        {
            get { return GenerationStage.AbstractProxy; }
        }

        public override bool CanBuild(MethodInfo method, IMethodGenerationInfo info)
        {
            if (!base.CanBuild(method, info))
                return false;

            // A null result or an abstract base method rejects the method, so Build only runs when
            // a body exists to call.
            var baseMethod = GetBaseTypeMethodImplementation(method, info);

            return baseMethod != null && !baseMethod.IsAbstract;
        }

        public override void Build(MethodInfo method, IMethodGenerationInfo info)
        {
            var baseMethod = GetBaseTypeMethodImplementation(method, info);

            var parameters = Helper.GetMethodParameters(method);

            // The name comes from GetCoreMethodName, and the signature copies the return type and
            // parameters of the original method.
            info.CoreMethod = info.ProxyGenerationInfo.ProxyTypeBuilder.Define(
                new Method(GetCoreMethodName(method, info)).Internal().Protected().Virtual().
                    Returns(method.ReturnType).WithParameters(parameters).WithBody(
                        il =>
                            {
                                il.Emit(OpCodes.Ldarg_0);
                                // Parameter i is argument i+1. For example, the fourth parameter
                                // (i=3) is loaded with ldarg.s 4.
                                for (int i = 0; i < parameters.Length; i++)
                                {
                                    switch (i)
                                    {
                                        case 0: il.Emit(OpCodes.Ldarg_1); break;
                                        case 1: il.Emit(OpCodes.Ldarg_2); break;
                                        case 2: il.Emit(OpCodes.Ldarg_3); break;
                                        default: il.Emit(OpCodes.Ldarg_S, (byte)(i + 1)); break;
                                    }
                                }

                                // A non-virtual call reaches the base implementation itself rather
                                // than the proxy override, which avoids endless recursion.
                                il.Emit(OpCodes.Call, baseMethod);

                                // The base method's result is returned unchanged, and a void
                                // method leaves nothing on the stack.
                                il.Emit(OpCodes.Ret);
                            }));
        }
    }
}

/*
 * Emits public overrides on the proxy type for overridable public base-class methods, each
 * forwarding its arguments to the core method made by earlier generators. It runs in the
 * abstract-proxy stage after both core-method generators, because Build emits a call to
 * info.CoreMethod.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators
{
    public class TargetMethodGenerator : BaseMethodGenerator
    {
        protected override GenerationStage GenerationStage
        {
            get
            {
                return GenerationStage.AbstractProxy;
            }
        }

        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(CoreMethodForImplementedMethodGenerator);
                yield return typeof(CoreMethodForNonImplementedMethodGenerator);
            }
        }

        public override bool CanBuild(MethodInfo method, IMethodGenerationInfo info)
        {
            if (!base.CanBuild(method, info))
                return false;

            // Matches the base method by name and exact parameter types, so an overload with
            // different parameters is not picked.
            var baseMethod = info.ProxyGenerationInfo.BaseType.GetMethod(method.Name,AllInstanceMembers, null, (from x in method.GetParameters() select x.ParameterType).ToArray(), null);
            if (baseMethod == null)
                return false;
            if (!baseMethod.IsPublic)
                return false;
            // Only abstract methods, or virtual ones not marked final, can be overridden.
            return baseMethod.IsAbstract || (baseMethod.IsVirtual && !baseMethod.IsFinal);
        }

        public override void Build(MethodInfo method, IMethodGenerationInfo info)
        {
            var parameters = Helper.GetMethodParameters(method).ToArray();
            info.ProxyGenerationInfo.ProxyTypeBuilder.Define(new Method(method.Name).Public().Override().Returns(method.ReturnType).WithParameters(parameters).WithBody(il =>
            {
                // Loads this, then each argument in order. Three parameters, for example, emit
                // ldarg.1, ldarg.2 and ldarg.3, and a fourth emits ldarg.s 4, since argument 0 is
                // this.
                il.Emit(OpCodes.Ldarg_0);
                for (int k = 0; k < parameters.Length; k++)
                {
                    switch (k)
                    {
                        case 0:
                            il.Emit(OpCodes.Ldarg_1);
                            break;
                        case 1:
                            il.Emit(OpCodes.Ldarg_2);
                            break;
                        case 2:
                            il.Emit(OpCodes.Ldarg_3);
                            break;
                        default:
                            // The byte operand limits this form to argument indexes up to 255.
                            il.Emit(OpCodes.Ldarg_S, (byte)(k + 1));
                            break;
                    }
                }
                il.Emit(OpCodes.Callvirt, info.CoreMethod);
                il.Emit(OpCodes.Ret);
            }));
        }
    }
}

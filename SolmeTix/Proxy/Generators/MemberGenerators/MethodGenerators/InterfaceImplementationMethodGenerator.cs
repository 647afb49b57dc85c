/*
 * For interface methods, defines a method on the abstract proxy that implements the interface
 * method. That method forwards the call, with the same arguments, to the method held in
 * info.CoreMethod.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators
{
    public class InterfaceImplementationMethodGenerator : BaseMethodGenerator
    {
        protected override GenerationStage GenerationStage
        {
            get { return GenerationStage.AbstractProxy; }
        }

        /// <summary>
        /// Ordered after the core-method generators, because the forwarding body calls
        /// info.CoreMethod, which must be available when Build runs.
        /// </summary>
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

            // Methods declared on classes are skipped.
            return method.DeclaringType.IsInterface;
        }

        public override void Build(MethodInfo method, IMethodGenerationInfo info)
        {
            var parameters = Helper.GetMethodParameters(method);

            info.ProxyGenerationInfo.ProxyTypeBuilder.Define(
                    new Method(method.Name).Implements(method.DeclaringType).Returns(method.ReturnType).
                        WithParameters(parameters).
                        WithBody(il =>
                            {
                                // Argument 0 is this, the receiver of the callvirt, so method
                                // parameters start at argument 1.
                                il.Emit(OpCodes.Ldarg_0);
                                for(int i=0;i<parameters.Length;i++)
                                {
                                    // The first three parameters use the short ldarg forms and
                                    // later ones use ldarg.s with a one-byte index; four
                                    // parameters give ldarg.1, ldarg.2, ldarg.3, ldarg.s 4.
                                    switch(i)
                                    {
                                        case 0: il.Emit(OpCodes.Ldarg_1); break;
                                        case 1: il.Emit(OpCodes.Ldarg_2); break;
                                        case 2: il.Emit(OpCodes.Ldarg_3); break;
                                        default: il.Emit(OpCodes.Ldarg_S, (byte)(i + 1)); break;
                                    }
                                }

                                // The core method's return value, if any, stays on the stack and
                                // ret passes it back unchanged.
                                il.Emit(OpCodes.Callvirt, info.CoreMethod);

                                il.Emit(OpCodes.Ret);
                            }));
        }
    }
}

/*
 * Emits on the target proxy a protected override core method with the original method's return
 * type and parameters. Its body forwards to the Invoke method of the static method field's type.
 * The generator runs after StaticMethodFiledGenerator, whose field it reads, and stores the built
 * method in info.CoreMethod.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;
using System.Reflection;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators
{
    public class OverrideCoreMethodGenerator : BaseMethodGenerator
    {
        protected override GenerationStage GenerationStage
        {
            get { return GenerationStage.TargetProxy; }
        }

        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(StaticMethodFiledGenerator);
            }
        }

        public override void Build(MethodInfo method, IMethodGenerationInfo info)
        {
            var invokeMethod = info.StaticMethodFiled.FieldType.GetMethod("Invoke");
            
            var methodParams = method.GetParameters();
            var parameters = Helper.GetMethodParameters(method);
            
            var coreMethod = info.ProxyGenerationInfo.ProxyTypeBuilder.Define(
                new Method(GetCoreMethodName(method, info))
                    .Protected()
                    .Override()
                    .Returns(method.ReturnType)
                    .WithParameters(parameters)
                    .WithBody(il =>
                {
                    // Stack order is the static field value as the Invoke target, then this, then
                    // each argument, so Invoke must accept the proxy followed by the method's
                    // parameters.
                    il.Emit(OpCodes.Ldsfld, info.StaticMethodFiled);

                    il.Emit(OpCodes.Ldarg_0);
                    for (int i = 0; i < methodParams.Length; i++)
                    {
                        // Arguments 1 to 3 use the short opcodes; from the fourth on, Ldarg_S
                        // takes index i + 1, so i = 3 loads argument 4, and the byte operand caps
                        // the index at 255.
                        switch (i)
                        {
                            case 0: il.Emit(OpCodes.Ldarg_1); break;
                            case 1: il.Emit(OpCodes.Ldarg_2); break;
                            case 2: il.Emit(OpCodes.Ldarg_3); break;
                            default: il.Emit(OpCodes.Ldarg_S, (byte)(i + 1)); break;
                        }
                    }

                    il.Emit(OpCodes.Call, invokeMethod);

                    // If the method returns void but Invoke returns a value, that value is popped
                    // so the stack is empty at Ret.
                    if (method.ReturnType == typeof(void)
                        && invokeMethod.ReturnType != null && invokeMethod.ReturnType != typeof(void))
                    {
                        il.Emit(OpCodes.Pop);
                    }

                    il.Emit(OpCodes.Ret);
                }));
            info.CoreMethod = coreMethod;
        }
    }
}

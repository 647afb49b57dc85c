/*
 * A target-proxy method step that adds code to the proxy's static constructor, storing a delegate
 * for one method in a static field. It finds a static method on the abstract proxy type by a
 * generated name and wraps it in an Action or Func. That delegate takes the abstract proxy type
 * first, then the method's parameters, and for non-void methods the return type last. The delegate
 * and the method's name are then passed to the constructor of the static field's type. This step
 * runs after OverrideCoreMethodGenerator.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators;
using SolmeTix.Utils;
using OpCodes = System.Reflection.Emit.OpCodes;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators {
    public class StaticCtorInitializationGenerator : BaseMethodGenerator {
        protected override GenerationStage GenerationStage {
            get {
                return GenerationStage.TargetProxy;
            }
        }

        public override IEnumerable<Type> RunsAfter {
            get {
                yield return typeof(OverrideCoreMethodGenerator);
            }
        }

        public override void Build(MethodInfo method, IMethodGenerationInfo info) {
            // Each call appends instructions to the shared static constructor body, one delegate
            // store per generated method.
            var ctorIL = info.ProxyGenerationInfo.StaticCtor.GetILGenerator();
            var abstractProxyType = info.ProxyGenerationInfo.AbstractProxyType;

            var staticMethodToCall = abstractProxyType.GetMethod(GetStaticMethodName(method, info), AllStaticMembers);

            Type funcOrAction;
            ParameterInfo[] generatedMethodParams = method.GetParameters();
            if (method.ReturnType == typeof(void)) {
                // The delegate shape follows the parameter count. With one to three parameters,
                // their types follow abstractProxyType, e.g. void Save(int, string) gives
                // Action<AbstractProxy, int, string>. Any other count, zero included, takes the
                // default, which names only the instance type.
                switch (generatedMethodParams.Length) {
                    case 1: {
                            funcOrAction = typeof(Action<,>).MakeGenericType(abstractProxyType, generatedMethodParams[0].ParameterType);
                            break;
                        }
                    case 2: {
                            funcOrAction = typeof(Action<,,>).MakeGenericType(abstractProxyType, generatedMethodParams[0].ParameterType, generatedMethodParams[1].ParameterType);
                            break;
                        }
                    case 3: {
                            funcOrAction = typeof(Action<,,,>).MakeGenericType(abstractProxyType, generatedMethodParams[0].ParameterType, generatedMethodParams[1].ParameterType, generatedMethodParams[2].ParameterType);
                            break;
                        }
                    default: {
                            funcOrAction = typeof(Action<>).MakeGenericType(abstractProxyType);
                            break;
                        }
                }
            }
            else {
                // Methods with a result use the same mapping, with the return type as the last
                // Func argument, e.g. int Count(string) gives Func<AbstractProxy, string, int>.
                switch (generatedMethodParams.Length) {
                    case 1: {
                            funcOrAction = typeof(Func<,,>).MakeGenericType(abstractProxyType, generatedMethodParams[0].ParameterType, method.ReturnType);
                            break;
                        }
                    case 2: {
                            funcOrAction = typeof(Func<,,,>).MakeGenericType(abstractProxyType, generatedMethodParams[0].ParameterType, generatedMethodParams[1].ParameterType, method.ReturnType);
                            break;
                        }
                    case 3: {
                            funcOrAction = typeof(Func<,,,,>).MakeGenericType(abstractProxyType, generatedMethodParams[0].ParameterType, generatedMethodParams[1].ParameterType, generatedMethodParams[2].ParameterType, method.ReturnType);
                            break;
                        }
                    default: {
                            funcOrAction = typeof(Func<,>).MakeGenericType(abstractProxyType, method.ReturnType);
                            break;
                        }
                }
            }

            // Every delegate type has a constructor taking a target object and a native function
            // pointer, which is what Ldnull and Ldftn push.
            var funcConstructor = funcOrAction.GetConstructor(AllInstanceMembers, null, new[] { typeof(object), typeof(IntPtr) }, null);
            // The static field's type needs a constructor taking the delegate and a string; the
            // string receives the method name.
            var delegateConstructor = info.StaticMethodFiled.FieldType.GetConstructor(AllInstanceMembers, null, new[] { funcOrAction, typeof(string) }, null);

            // Ldnull
            // ldftn method name  
            // new Func<…>(null, ldftn)
            // ldstr <virtual method name>
            // new Delegate(...)
            // Stsfld implementation
            ctorIL.Emit(OpCodes.Ldnull);
            // The target stays null because staticMethodToCall is static.
            ctorIL.Emit(OpCodes.Ldftn, staticMethodToCall);
            ctorIL.Emit(OpCodes.Newobj, funcConstructor);
            ctorIL.Emit(OpCodes.Ldstr, method.Name);
            ctorIL.Emit(OpCodes.Newobj, delegateConstructor);
            ctorIL.Emit(OpCodes.Stsfld, info.StaticMethodFiled);
        }
    }
}

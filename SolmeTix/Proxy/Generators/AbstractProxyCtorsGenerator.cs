/*
 * A proxy generation step that gives the proxy type a public constructor for each non-private base
 * constructor that has parameters. Each such constructor forwards its arguments unchanged to the
 * base constructor. Parameterless constructors are left out, as is a constructor taking a single
 * IDictionary<string, object>, which AbstractProxyDictionaryConstructorGenerator handles. This
 * step runs after that generator and before AbstractProxyMembersGenerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;
using OpCodes = System.Reflection.Emit.OpCodes;

namespace SolmeTix.Proxy.Generators {
    public class AbstractProxyCtorsGenerator : BaseProxyGenerator {
        public override IEnumerable<Type> RunsAfter {
            get {
                yield return typeof(AbstractProxyDictionaryConstructorGenerator);
            }
        }

        public override IEnumerable<Type> RunsBefore {
            get {
                yield return typeof(AbstractProxyMembersGenerator);
            }
        }

        public override bool CanBuild(Configuration.ProxyConfiguration config, ProxyGenerationInfo info) {
            // A proxy deriving directly from object gets no forwarding constructors.
            return info.ProxyTypeBuilder.BaseType != typeof(object);
        }
        
        public override void Build(Configuration.ProxyConfiguration config, ProxyGenerationInfo info) {
            var baseCtors = info.ProxyTypeBuilder.BaseType.GetConstructors(AllInstanceMembers);
            foreach (var ctor in baseCtors) {
                //skip private ctors and ctor for null-base type
                if (ctor.IsPrivate) {
                    continue;
                }

                var ctorParams = ctor.GetParameters();
                if (ctorParams.Length == 0) {
                    continue;
                }

                if (ctorParams.Length == 1 && ctorParams[0].ParameterType == typeof(IDictionary<string, object>)) {
                    // we need ctor for dictionary vith it's own custom logic, created by another generator
                    continue;
                }

                // The proxy constructor copies the base parameters' names and types in order.
                var ctorFormalParams = ctorParams.Select(param => new Parameter(param.Name).OfType(param.ParameterType)).ToArray();
                info.ProxyTypeBuilder.Define(new Constructor()
                    .Public()
                    .WithParameters(ctorFormalParams)
                    .WithBody(il => {
                        // IL_0007:  ldarg.0     
                        // IL_0008:  ldarg.1     
                        // IL_0009:  call instance void SolmeTix.TargetTypeImplementation::.ctor(int32)
                        il.Emit(OpCodes.Ldarg_0);
                        // Argument 0 is this, so base parameter i sits at argument i + 1.
                        // Arguments 1 to 3 have short opcodes; from the fourth parameter on,
                        // Ldarg_S takes the index as a byte, e.g. i = 3 loads argument 4, up to
                        // index 255.
                        for (int i = 0; i < ctorParams.Length; i++) {
                            switch (i) {
                                case 0: {
                                        il.Emit(OpCodes.Ldarg_1);
                                        break;
                                    }
                                case 1: {
                                        il.Emit(OpCodes.Ldarg_2);
                                        break;
                                    }
                                case 2: {
                                        il.Emit(OpCodes.Ldarg_3);
                                        break;
                                    }
                                default: {
                                        il.Emit(OpCodes.Ldarg_S, (byte)(i + 1));
                                        break;
                                    }
                            }
                        }

                        // Call, not Callvirt, runs exactly this base constructor on the instance
                        // being built.
                        il.Emit(OpCodes.Call, ctor);
                        il.Emit(OpCodes.Ret);
                    }));
            }
        }
    }
}

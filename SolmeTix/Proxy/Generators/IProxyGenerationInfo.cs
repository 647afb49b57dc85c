/*
 * Shared, mostly settable state for emitting a proxy type. It holds the current stage, the base,
 * abstract proxy and generation types, the TypeBuilder, and the dictionary and static constructor
 * builders.
 */
using System;
using System.Reflection.Emit;

namespace SolmeTix.Proxy.Generators
{
    public interface IProxyGenerationInfo
    {
        GenerationStage GenerationStage { get; set; }
        Type BaseType { get; }
        Type AbstractProxyType { get; set; }
        TypeBuilder ProxyTypeBuilder { get; }
        ConstructorBuilder DictionaryCtor { get; set; }
        ConstructorBuilder StaticCtor { get; }
        Type GenerationType { get; set; }
    }
}

/*
 * Resolves an aspect type for a generation type and emits aspect code into a TypeBuilder.
 */
using System;
using System.Reflection.Emit;

namespace SolmeTix.Proxy
{
    public interface IAspectEmitter
    {
        Type GetAspectType(Type generationType);
        void EmitAspect(TypeBuilder typeBuilder, Type generationType);
    }
}

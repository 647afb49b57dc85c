/*
 * Lets providers supply an emitter for an aspect type. The base provider answers only for generic
 * type definitions deriving from its AspectBaseType and returns null otherwise, so callers can ask
 * each provider in turn. InheritedExport exports every subclass as IAspectEmitterProvider.
 */
using System;
using System.ComponentModel.Composition;
using SolmeTix.Utils;


namespace SolmeTix.Proxy
{
    public interface IAspectEmitterProvider
    {
        IAspectEmitter GetEmitter(Type aspectType);
    }

    [InheritedExport(typeof(IAspectEmitterProvider))]
    public abstract class AspectEmitterProvider : IAspectEmitterProvider
    {
        public IAspectEmitter GetEmitter(Type aspectType)
        {
            if (!aspectType.IsGenericTypeDefinition)
                return null;

            if (!aspectType.Is(AspectBaseType))
                return null;

            return GetAspectEmitter(aspectType);
        }

        protected abstract Type AspectBaseType { get; }
        protected abstract IAspectEmitter GetAspectEmitter(Type aspectType);

    }
}

/*
 * Looks up the IAspectEmitter for an aspect type.
 */
using System;

namespace SolmeTix.Proxy
{
    public interface IAspectEmitterProvider
    {
        IAspectEmitter GetEmitter(Type aspectType);
    }
}

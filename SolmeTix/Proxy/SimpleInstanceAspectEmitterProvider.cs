/*
 * Registered through MEF as an IAspectEmitterProvider. It names the open generic SimpleAspect<> as
 * its aspect base type and creates a new SimpleInstanceAspectEmitter for a given aspect type.
 */
using System;

using SolmeTix;
using SolmeTix.Aspects;

using System.ComponentModel.Composition;

using A = System.Reflection.Emit.AssemblyBuilderAccess;

namespace SolmeTix.Proxy
{
    [Export(typeof(IAspectEmitterProvider))]
    class SimpleInstanceAspectEmitterProvider :
        AspectEmitterProvider
    {
        protected override Type AspectBaseType
        {
            get { return typeof(SimpleAspect<>); }
        }

        protected override IAspectEmitter GetAspectEmitter(Type aspectType)
        {
            return new SimpleInstanceAspectEmitter(aspectType);
        }
    }
}

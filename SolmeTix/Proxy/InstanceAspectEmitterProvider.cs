/*
 * Exported through MEF as an IAspectEmitterProvider that handles aspects based on the open generic
 * Aspect<> and creates an InstanceAspectEmitter for each aspect type.
 */
using System;
using System.ComponentModel.Composition;
using SolmeTix.Aspects;

namespace SolmeTix.Proxy
{
    [Export(typeof(IAspectEmitterProvider))]
    internal class InstanceAspectEmitterProvider : AspectEmitterProvider
    {
        protected override Type AspectBaseType
        {
            get { return typeof(Aspect<>); }
        }

        protected override IAspectEmitter GetAspectEmitter(Type aspectType)
        {
            return new InstanceAspectEmitter(aspectType);
        }
    }
}

/*
 * Hands out aspect emitters only for aspect types that relate to a provider's generic aspect base
 * type, leaving the concrete emitter to subclasses. SimpleStaticAspectEmitterProvider is exported
 * to MEF as an IAspectEmitterProvider and serves aspects built on SimpleStaticAspect<>.
 */
using System;
using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Proxy
{
    public abstract class AspectEmitterProvider : IAspectEmitterProvider
    {
        protected abstract Type AspectBaseType { get; }

        protected abstract IAspectEmitter GetAspectEmitter(Type aspectType);

        #region IAspectEmitterProvider Members

        public IAspectEmitter GetEmitter(Type aspectType)
        {
            // When GetGenericArgument finds nothing for AspectBaseType, null is returned to signal
            // that this provider does not handle the type.
            if (aspectType.GetGenericArgument(AspectBaseType) == null)
                return null;

            return GetAspectEmitter(aspectType);
        }

        #endregion
    }

    [Export(typeof(IAspectEmitterProvider))]
    class SimpleStaticAspectEmitterProvider : AspectEmitterProvider
    {
        #region AspectEmitterProvider Members

        protected override Type AspectBaseType
        {
            get { return typeof(SolmeTix.Aspects.SimpleStaticAspect<>); }
        }

        protected override IAspectEmitter GetAspectEmitter(Type aspectType)
        {
            return new SimpleStaticAspectEmitter(aspectType);
        }

        #endregion
    }
}

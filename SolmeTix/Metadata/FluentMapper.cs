/*
 * Base for mappers that register conventions with an IConventionService. Each convention is
 * registered at the mapper's Priority and filtered through IsValidFor.
 */
using System;
using SolmeTix.Conventions;
using SolmeTix.Utils;

namespace SolmeTix.Metadata
{
    public abstract class FluentMapper<METADATA> where METADATA : Metadata<METADATA>
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public readonly int Priority;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public readonly IConventionService Service;

        protected FluentMapper(int priority, IConventionService service)
        {
            Priority = priority;
            Service = service;
        }

        /// <summary>
        /// The default accepts every metadata; subclasses override it to limit which owners their
        /// conventions apply to.
        /// </summary>
        protected virtual bool IsValidFor(METADATA metadata)
        {
            return true;
        }

        protected void AddConventionCore<PARAM>(Action<PARAM> convention) where PARAM : MetadataParameter<METADATA>
        {
            Guard.Null(()=>convention);
            // The check runs on every invocation, not at registration, so the convention fires
            // only for parameters whose Owner passes IsValidFor at that moment.
            Service.RegisterConvention<PARAM>(x =>
            {
                if (IsValidFor(x.Owner))
                    convention(x);
            }, Priority);
        }
    }
}

/*
 * Fluent mapper for persistent model configuration; AddConvention registers a convention action
 * for a metadata parameter type through the base class and returns this so calls can be chained.
 */
using System;
using SolmeTix.Entities.Mappings;
using SolmeTix.Metadata;
using System.Linq.Expressions;
using SolmeTix.Conventions;
using SolmeTix.Validation;
using SolmeTix.Entities.Conventions;

namespace SolmeTix.Entities.Mappings
{
    public sealed class ModelMappings
        : FluentMapper<PersistentModelConfig>
    {
        internal ModelMappings(int priority, IConventionService service) : base(priority, service) { }

        public ModelMappings AddConvention<PARAM>(Action<PARAM> convention) where PARAM : MetadataParameter<PersistentModelConfig>
        {
            base.AddConventionCore<PARAM>(convention);
            return this;
        }
    }

    
}

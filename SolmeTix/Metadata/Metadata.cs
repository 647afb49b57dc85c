/*
 * Base for self-typed metadata that takes every MetadataParameter<T> export from the composition
 * container, keys each by its exact runtime type and builds it against this instance only when it
 * is requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Metadata
{
    public abstract class Metadata<T> where T : Metadata<T>
    {
        private readonly Dictionary<Type, LazyProperty<MetadataParameter<T>>> _params =
            new Dictionary<Type, LazyProperty<MetadataParameter<T>>>();
    
        public Metadata()
        {
            CompositionContainer container = Type<CompositionContainer>.GetInstance();
            // NonShared makes the container supply fresh parameter instances, so each metadata
            // object builds its own.
            IEnumerable<MetadataParameter<T>> all = container.GetExportedValues<MetadataParameter<T>>(CreationPolicy.NonShared);

            foreach (var r in all)
            {
                AddParameter(r);
            }
        }

        private void AddParameter(MetadataParameter<T> param)
        {
            Guard.Null(() => param);

            Type type = param.GetType();
            // A second export of the same runtime type makes Add throw ArgumentException.
            _params.Add(type, new LazyProperty<MetadataParameter<T>>(() =>
                                                                         {
                                                                             param.Build((T)this);
                                                                             return param;
                                                                         }));
        }

        public virtual PARAMETER GetParameter<PARAMETER>() where PARAMETER : MetadataParameter<T>
        {
            LazyProperty<MetadataParameter<T>> val = _params.FindOrDefault(typeof(PARAMETER));
            // Lookup is by exact type, so asking for a base parameter type finds nothing and null
            // is returned.
            return (val == null) ? null : (PARAMETER)val.Value;
        }
    }
}

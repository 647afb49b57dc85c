/*
 * Turns a single factory delegate into a MEF part definition that offers one export under the
 * given contract name and imports nothing. The definition records the export type identity of the
 * service type as metadata. Each part it creates produces its value by calling the factory. A
 * container creates parts through CreatePart and then asks them for the exported value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Container
{
    internal class ExportComposablePartDefinition : ComposablePartDefinition
    {
        /// <summary>
        /// Holds no state of its own; every answer is read from the owning definition.
        /// </summary>
        class ExportComposablePart : ComposablePart
        {
            readonly ExportComposablePartDefinition _def;
            public ExportComposablePart(ExportComposablePartDefinition def)
            {
                _def = def;
            }
            public override object GetExportedValue(ExportDefinition definition)
            {
                Guard.Null(() => definition);

                // The check compares references with the one stored definition, so an
                // equal-looking definition built elsewhere is rejected.
                if (definition != _def._exportDef.ElementAt(0))
                    throw new Exception("Export definition not on this composable part");

                // The factory runs on every request, so any sharing or caching of instances is
                // left to the delegate.
                return _def._factory();
            }

            public override void SetImport(ImportDefinition definition, IEnumerable<Export> exports)
            {
                // The part declares no imports, so there is never anything to set.
                throw new InvalidOperationException();
            }

            public override IEnumerable<ExportDefinition> ExportDefinitions
            {
                get { return _def.ExportDefinitions; }
            }

            public override IEnumerable<ImportDefinition> ImportDefinitions
            {
                get { return _def.ImportDefinitions; }
            }
            public override IDictionary<string, object> Metadata
            {
                get
                {
                    return _def._exportDef.ElementAt(0).Metadata;
                }
            }
        }
        readonly Func<object> _factory;
        readonly IEnumerable<ExportDefinition> _exportDef;
        public ExportComposablePartDefinition(string contractName, Type serviceType, Func<object> factory)
        {
            _factory = factory;
            string typeIdentity = AttributedModelServices.GetTypeIdentity(serviceType);
            // The type identity entry lets MEF match this export against imports that ask for the
            // service type under the same contract name.
            var md = new Dictionary<String, Object> { { CompositionConstants.ExportTypeIdentityMetadataName, typeIdentity } };
            _exportDef = Enumerable.Empty<ExportDefinition>()
                                    .Append(new ExportDefinition(contractName, md));
        }
        public override ComposablePart CreatePart()
        {
            return new ExportComposablePart(this);
        }

        public override IEnumerable<ExportDefinition> ExportDefinitions
        {
            get { return _exportDef; }
        }

        public override IEnumerable<ImportDefinition> ImportDefinitions
        {
            get { return Enumerable.Empty<ImportDefinition>(); }
        }

        public override IDictionary<string, object> Metadata
        {
            get
            {
                return _exportDef.ElementAt(0).Metadata;
            }
        }
    }
}

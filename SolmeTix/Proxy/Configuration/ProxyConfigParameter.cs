/*
 * Base for proxy configuration parameters; InheritedExport exports each concrete subclass to MEF
 * as MetadataParameter<ProxyConfiguration>.
 */
using SolmeTix.Metadata;
using System.ComponentModel.Composition;

namespace SolmeTix.Proxy.Configuration
{
   [InheritedExport(typeof(MetadataParameter<ProxyConfiguration>))]
   public abstract class ProxyConfigParameter : MetadataParameter<ProxyConfiguration>
   {
   }
}

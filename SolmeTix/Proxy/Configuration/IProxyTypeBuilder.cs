/*
 * Registers typed callbacks on ProxyConfiguration metadata parameters as conventions.
 */
using SolmeTix.Metadata;
using System;

namespace SolmeTix.Proxy.Configuration
{
    public interface IProxyTypeBuilder
    {
        void AddConvention<EXT>(Action<EXT> convention)
            where EXT : MetadataParameter<ProxyConfiguration>;
    }
}

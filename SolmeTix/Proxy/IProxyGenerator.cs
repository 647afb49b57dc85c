/*
 * Produces a proxy Type from a ProxyConfiguration.
 */
using SolmeTix.Proxy.Configuration;
using System;

namespace SolmeTix.Proxy
{
    public interface IProxyGenerator
    {
        Type GetProxyType(ProxyConfiguration config);
    }
}

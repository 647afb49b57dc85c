/*
 * Holds the type a proxy is generated for and a contract name exposed as GenerationContext. The
 * type must not be null, but the contract name may be.
 */
using System;
using SolmeTix.Metadata;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Configuration
{
    public class ProxyConfiguration : Metadata<ProxyConfiguration>
    {
        private readonly Type _generatedType;
        private readonly string _context;

        public ProxyConfiguration(Type type, 
            string contractName)
        {
            Guard.Null(() => type);
            
            _generatedType = type;
            _context = contractName;
        }

        public virtual Type GeneratedType { get { return _generatedType; } }
        public virtual string GenerationContext { get { return _context; } }
    }
}

/*
 * Sets the proxy's base type to the generated type when that type is a class; for an interface,
 * BaseType is left untouched.
 */
using System;
using SolmeTix.Conventions;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Configuration.Conventions
{
    public class BaseTypeConvention : Convention<ProxyConfigParam>
    {
        #region overrides

        public override void Apply(ProxyConfigParam ext)
        {
            Type type = ext.Owner.GeneratedType;

            if (!type.IsInterface)
                ext.BaseType = type;
        }

        #endregion
    }
}

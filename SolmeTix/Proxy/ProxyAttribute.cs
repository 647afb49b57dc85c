/*
 * A class attribute naming a source type, allowed once per class and not inherited; SourceType is
 * fixed at construction.
 */
using System;

namespace SolmeTix.Proxy {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ProxyAttribute : Attribute {
        public ProxyAttribute(Type sourceType) {
            SourceType = sourceType;
        }

        public Type SourceType {
            get;
            private set;
        }
    }
}

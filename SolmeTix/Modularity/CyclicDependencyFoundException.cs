/*
 * Exception for a cyclic dependency between modules. Each of its four constructors passes its
 * arguments to ModularityException unchanged, and the last one also carries the module's name.
 */
using System;

namespace SolmeTix.Modularity
{
    public class CyclicDependencyFoundException : ModularityException
    {
        public CyclicDependencyFoundException()
            : base()
        {
        }

        public CyclicDependencyFoundException(string message)
            : base(message)
        {
        }

        public CyclicDependencyFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public CyclicDependencyFoundException(string moduleName, string message, Exception innerException)
            : base(moduleName, message, innerException)
        {
        }
    }
}

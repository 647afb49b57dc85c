/*
 * Exception types for module loading. ModularityException carries an optional module name beside
 * the message and inner exception. DuplicateModuleException reports a module name exported twice.
 */
using System;

namespace SolmeTix.Modularity
{
    public class ModularityException : Exception
    {
        /// <summary>
        /// Each shorter constructor chains to the three-argument one, so omitted parts become null.
        /// The single-string overload takes a message, not a module name.
        /// </summary>
        public ModularityException() : this(null){}
        public ModularityException(string message) : this(null, message){}
        public ModularityException(string message, Exception innerException) : this(null, message, innerException){}
        public ModularityException(string moduleName, string message) : this(moduleName, message, null){}
        public ModularityException(string moduleName, string message, Exception innerException)
            : base(message, innerException)
        {
            this.ModuleName = moduleName;
        }

        public string ModuleName { get; set; }
    }
    
    /// <summary>
    /// Module that has been alreay loaded is not allowed to be loaded again.
    /// </summary>
    public class DuplicateModuleException : ModularityException
    {
        /// <summary>
        /// Chains to the base parameterless constructor, leaving ModuleName null.
        /// </summary>
        public DuplicateModuleException() { }
        public DuplicateModuleException(string message) : base(message) { }
        public DuplicateModuleException(string message, Exception innerException) : base(message, innerException) { }

        public DuplicateModuleException(string moduleName, string message) : base(moduleName, message) { }
        public DuplicateModuleException(string moduleName, string message, Exception innerException) : base(moduleName, message, innerException) { }
    }
}

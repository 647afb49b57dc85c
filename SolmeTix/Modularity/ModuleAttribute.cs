using System;
using System.ComponentModel.Composition;

using SolmeTix;
using SolmeTix.Proxy;

namespace SolmeTix.Modularity
{
    /// <summary>
    /// Specifies that the decorated class is a 
    /// module.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleAttribute : ExportAttribute
    {
        /// <summary>
        /// Exports the class under the IModule contract. MetadataAttribute publishes ModuleName and
        /// OnDemand as export metadata for the container.
        /// </summary>
        public ModuleAttribute(string name)
            : base(typeof(IModule))
        {
            ModuleName = name;
        }
        /// <summary>
        /// The module name, which can be used as metadata value.
        /// </summary>
        public string ModuleName { get; private set; }
        public bool OnDemand { get; set; }
    }
}

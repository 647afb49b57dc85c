/*
 * Declares, as MEF metadata, a module name that the attributed class depends on; AllowMultiple
 * lets one class list several dependencies. The Type constructor takes the name from the type's
 * ModuleAttribute when present, and otherwise uses the type's simple name, so a type Foo without
 * that attribute yields "Foo".
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace SolmeTix.Modularity
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [MetadataAttribute]
    public sealed class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(string moduleName)
        {
            DependentModuleName = moduleName;
        }

        public ModuleDependencyAttribute(Type moduleType)
        {
            var attribute = moduleType.GetCustomAttributes<ModuleAttribute>(false).FirstOrDefault();

            if (attribute == null)
            {
                DependentModuleName = moduleType.Name;
            }
            else
            {
                DependentModuleName = attribute.ModuleName;
            }
        }

        public string DependentModuleName { get; set; }
    }
}

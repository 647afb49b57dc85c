/*
 * Loads the startup modules, or a given list of module names.
 */
using System.Collections.Generic;

namespace SolmeTix.Modularity
{
    public interface IModuleLoader
    {
        void LoadStartupModules();
        void LoadModules(IEnumerable<string> modulesToLoad);
    }
}

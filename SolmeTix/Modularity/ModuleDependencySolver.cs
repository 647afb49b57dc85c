using System.Collections.Generic;
using System.Linq;
using SolmeTix.Properties;
using SolmeTix.Utils;

namespace SolmeTix.Modularity
{
    /// <summary>
    /// Orders modules so that every module comes after the modules it depends on.
    /// </summary>
    public class ModuleDependencySolver
    {
        private readonly ListDictionary<string, string> dependencyMatrix = new ListDictionary<string, string>();
        private readonly List<string> knownModules = new List<string>();

        public void AddModule(string name)
        {
            Guard.Null(() => name);
            if (!dependencyMatrix.ContainsKey(name))
                dependencyMatrix.Add(name);
            if (!knownModules.Contains(name))
                knownModules.Add(name);
        }

        public void AddDependency(string dependingModule, string dependentModule)
        {
            if (!dependencyMatrix.ContainsKey(dependentModule))
                dependencyMatrix.Add(dependentModule);
            dependencyMatrix.Add(dependentModule, dependingModule);
        }

        public int ModuleCount
        {
            get { return dependencyMatrix.Count; }
        }

        /// <summary>
        /// Repeatedly takes the modules whose dependents are all placed, then reverses the result.
        /// </summary>
        public string[] Solve()
        {
            var result = new List<string>();

            while (result.Count < dependencyMatrix.Count)
            {
                var leaves = new List<string>();
                foreach (var module in dependencyMatrix.Keys)
                {
                    if (!result.Contains(module) && dependencyMatrix[module].All(result.Contains))
                        leaves.Add(module);
                }

                if (leaves.Count == 0)
                    throw new CyclicDependencyFoundException(Resources.CyclicDependencyFound);

                result.AddRange(leaves);
            }

            result.Reverse();

            if (result.Count > knownModules.Count)
                throw new ModularityException(Resources.DependencyOnMissingModule);

            return result.ToArray();
        }
    }
}

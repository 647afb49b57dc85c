/*
 * MEF-exported loader that initializes modules in dependency order. When MEF satisfies the
 * ModuleExports import, OnImportsSatisfied indexes the exports by name and rejects duplicates; any
 * Load call needs that index. LoadModules gathers requested modules with their transitive
 * dependencies, has ModuleDependencySolver order them, then creates and initializes each one still
 * marked NotStarted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ComponentModel.Composition;

namespace SolmeTix.Modularity
{
    [Export(typeof(IModuleLoader))]
    public class ModuleLoader : IModuleLoader, IPartImportsSatisfiedNotification
    {
        #region ModuleExports Import
        [ImportMany]
        Lazy<IModule, ModuleInfo>[] ModuleExports { get; set; }
        #endregion

        #region Modules
        /// <summary>
        /// Maps module name to export; filled only by Init.
        /// </summary>
        private Dictionary<string, Lazy<IModule, ModuleInfo>> modules = new Dictionary<string, Lazy<IModule, ModuleInfo>>();
        #endregion

        #region Constructor
        public ModuleLoader()
        {
        }
        #endregion

        #region MEF
        private void Init()
        {
            foreach (var moduleExport in ModuleExports)
            {
                var moduleName = moduleExport.Metadata.ModuleName;
                if (modules.ContainsKey(moduleName))
                {
                    throw new DuplicateModuleException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.DuplicatedModule, moduleName));
                }
                this.modules.Add(moduleName, moduleExport);
            }
        }
        #endregion

        #region LoadModules
        public void LoadStartupModules()
        {
            var toLoad = new List<string>();

            foreach (var module in ModuleExports)
            {
                // Modules with other initialization modes start only when named in a LoadModules
                // call or required by a startup module.
                if (module.Metadata.InitializationMode == InitializationMode.WhenAvailable)
                    toLoad.Add(module.Metadata.ModuleName);
            }
            LoadModules(toLoad);
        }

        public void LoadModules(IEnumerable<string> modulesToLoad)
        {
            var moduleorder = GetModulesLoadOrder(modulesToLoad);

            foreach (string module in moduleorder)
            {
                var moduleExport = this.modules[module];
                // Repeat requests and shared dependencies initialize a module once. State is set
                // after Initialize, so a module whose Initialize throws stays NotStarted.
                if (moduleExport.Metadata.State == ModuleState.NotStarted)
                {
                    var instance = moduleExport.Value; //Force the exported module to be loaded
                    instance.Initialize();
                    moduleExport.Metadata.State = ModuleState.Initialized;
                }
            }
        }


        private string[] GetModulesLoadOrder(IEnumerable<string> modulesToLoad)
        {
            var alreadyRegistered = new HashSet<string>();
            var solver = new ModuleDependencySolver();

            foreach (var module in modulesToLoad)
            {
                if (!alreadyRegistered.Contains(module))
                    RegisterModuleInSolver(module, solver, alreadyRegistered);
            }

            // An empty request returns an empty order without calling Solve.
            return solver.ModuleCount > 0 ? solver.Solve() : new string[0];
        }

        private void RegisterModuleInSolver(string module, ModuleDependencySolver solver, HashSet<string> alreadyRegistered)
        {
            // An unknown name, requested or listed in DependsOn, throws before any module is
            // initialized, because the whole order is computed first.
            if (!this.modules.ContainsKey(module))
                throw new ArgumentException("В контейнере отсутствует информация о модуле '{0}'".FormatWith(module));

            //Avoid duplicated registration
            alreadyRegistered.Add(module);

            solver.AddModule(module);

            var moduleInfo = this.modules[module].Metadata;
            foreach (string dependsOn in moduleInfo.DependsOn)
            {
                // Marking a module before recursing stops cycles from recursing forever, and the
                // edge is still added. Example: A on B and B on C registers A, B, C and adds B→C,
                // then A→B.
                if (!alreadyRegistered.Contains(dependsOn))
                    RegisterModuleInSolver(dependsOn, solver, alreadyRegistered);

                solver.AddDependency(module, dependsOn);
            }
        }
        #endregion

        #region IPartImportsSatisfiedNotification Members

        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            Init();
        }
        #endregion
    }
}

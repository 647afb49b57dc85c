/*
 * Loads a single module by passing its name to LoadModules as a one-element array, after
 * Guard.Null checks on the loader and the name.
 */
using System.ComponentModel;
using SolmeTix.Utils;

namespace SolmeTix.Modularity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ModuleLoaderExtentions
	{
		public static void LoadModule(this IModuleLoader moduleLoader, string moduleName)
		{
			Guard.Null(() => moduleLoader);
			Guard.Null(() => moduleName);

			moduleLoader.LoadModules(new[] { moduleName });
		}
	}
}

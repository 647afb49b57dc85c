/*
 * Exported default `IPersistentModelProvider` that builds the model from a new
 * `PersistentModelConfig` on each call.
 */
using System.ComponentModel.Composition;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities {
	[Export(typeof(IPersistentModelProvider))]
	internal class DefaultPersistentModelProvider : IPersistentModelProvider {
		public IPersistentModel BuildPersistentModel () {
			return new PersistentModelConfig().BuildPersistentModel();
		}
	}
}

#region Using Directives

using SolmeTix.Entities.Mappings;
using SolmeTix.Utils;

#endregion

namespace SolmeTix.Settings {
	/// <summary>
	///   This priority class forces loading settings before any other modules.
	/// </summary>
	internal class SettingsModelMapper : ModelMapper {
		/// <summary>
		/// Gives priority 100 - 1000 = -900, below the default mappers.
		/// </summary>
		protected override int Priority {
			get { return base.Priority - 1000; }
		}

		protected override void Map(ModelMappings mappings) {
			// Does nothing unless the settings service is persistable.
			var settings = ServiceLocator.GetInstance<ISettings>() as IPersistableSettings;
			if (settings == null) {
				return;
			}

			mappings.AddDataStore(settings.DataStoreName).AddEntities(new[] { typeof(IParameter) });
		}
	}
}

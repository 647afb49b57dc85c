/*
 * Collects action tuner registrations into a builder obtained from the service locator, then turns
 * that builder into the action manager. The default configuration registers a fixed list of open
 * generic tuners from its constructor. It then lets every exported IActionTunersRegistrator add
 * tuners to the same instance, so those come after the built-in ones.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using SolmeTix.Actions.Associations;
using SolmeTix.Actions.Collections;
using SolmeTix.Actions.Objects;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
	public class ActionManagerConfiguration : IActionManagerConfiguration
	{
		public void RegisterActionTuner(Type tunerType)
		{
			Guard.Null(() => tunerType);
			builder.AddPart(tunerType);
		}

		public void RegisterActionTuner(IActionTuner tuner)
		{
			Guard.Null(() => tuner);
			// The cast to IBuildPartOld throws InvalidCastException for a tuner that does not
			// implement that interface.
			builder.AddPart((IBuildPartOld)tuner);
		}

		public IActionManager BuildActionManager()
		{
			// The manager receives the same builder that the tuners were added to.
			return new DefaultActionManager(builder);
		}

		/// <summary>
		/// As a field initializer this runs before any derived constructor body, so the builder is
		/// already set when the default configuration calls RegisterActionTuner.
		/// </summary>
		private IBuilder builder = ServiceLocator.Current.GetInstance<IBuilder>();

	}

	[Export]
	public class DefaultActionManagerConfiguration : ActionManagerConfiguration
	{
		public DefaultActionManagerConfiguration()
		{
			RegisterActionTuner(typeof(ValidationInterceptor<,>));

			RegisterActionTuner(typeof(SkipModificationTuner<,>));
			RegisterActionTuner(typeof(NotificationTuner<,>));

			RegisterActionTuner(typeof(AutoCreateCollectionTuner<,>));
			RegisterActionTuner(typeof(AutoCreateDictionaryTuner<,>));
			RegisterActionTuner(typeof(AdaptCollectionTuner<,>));

			RegisterActionTuner(typeof(SyncAssociationSetPropertyTuner<,>));
			RegisterActionTuner(typeof(SyncAssociationAddItemTuner<,>));
			RegisterActionTuner(typeof(SyncAssociationRemoveItemTuner<,>));

			RegisterActionTuner(typeof(AddItemNotificationTuner<,>));
			RegisterActionTuner(typeof(RemoveItemNotificationTuner<,>));

			RegisterActionTuner(typeof(ExecuteCommandByManagerSetPropertyTuner<,>));
			RegisterActionTuner(typeof(ExecuteCommandByManagerAddItemTuner<,>));
			RegisterActionTuner(typeof(ExecuteCommandByManagerRemoveItemTuner<,>));

			RegisterActionTuner(typeof(SetPropertyArgsConverterTuner<,>));
			RegisterActionTuner(typeof(ChangeCollectionActionArgsConverterTuner<,>));
			RegisterActionTuner(typeof(ObjectEditArgsConverterTuner<>));

			RegisterActionTuner(typeof(SetPropertyToObjectEditDependencyTuner<,>));
			RegisterActionTuner(typeof(CollectionChangeToEditEntityDependencyTuner<,>));
			
			// Each registrator gets this configuration, so its tuners land on the same builder.
			var registrators = ServiceLocator.Current.GetInstance<ExportProvider>().GetExportedValues<IActionTunersRegistrator>();
			foreach (var item in registrators)
				item.RegisterTuners(this);
		}		
	}
}

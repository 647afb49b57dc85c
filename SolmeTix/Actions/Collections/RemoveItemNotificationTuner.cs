/*
 * Adds an interceptor at notification priority to remove-item actions. It runs the inner removal
 * first and, only if that succeeds, raises a Remove change with the item and index on collections
 * implementing `INotifyCollectionChangedEx`; other collections just report success.
 */
namespace SolmeTix.Actions.Collections {
	/// <summary>
	/// Настройщик, включающий оповещение об удалении объекта из обычной коллекции
	/// </summary>
	/// <typeparam name="ENTITY"></typeparam>
	/// <typeparam name="ITEM"></typeparam>
	public class RemoveItemNotificationTuner<ENTITY, ITEM> : RemoveItemActionTuner<ENTITY, ITEM> {
		protected override void Tune(IRemoveCollectionItemAction<ENTITY, ITEM> action, IActionManager actionManager) {
			action.AddInterceptor(
				new ActionInterceptor<ChangeCollectionActionArgs<ENTITY, ITEM>, bool>(
					(args, innerAction) => {
						if (!innerAction(args))
							return false;
						var collection = args.Collection as INotifyCollectionChangedEx;
						if (collection == null) {
							return true;
						}
						collection.FireCollectionChanged(NotifyCollectionChangedAction.Remove, args.Item, args.Index);
						return true;
					}
				),
				Constants.InterceptorsPriority.NotificationPriority
			);
		}
	}
}

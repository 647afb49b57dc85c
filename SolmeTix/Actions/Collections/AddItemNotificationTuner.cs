using System;
using System.Collections.Specialized;

namespace SolmeTix.Actions.Collections
{
	public class AddItemNotificationTuner<ENTITY, ITEM> : AddItemActionTuner<ENTITY, ITEM>
	{
		/// <summary>
		/// NotificationPriority places this hook relative to other interceptors. The event fires only
		/// after the inner add succeeded and the collection can raise it.
		/// </summary>
		protected override void Tune(IAddCollectionItemAction<ENTITY, ITEM> action, IActionManager actionManager)
		{
			action.AddInterceptor((args, innerAction) =>
			{
                if (!innerAction(args)) return false;

				var collection = args.Collection as INotifyCollectionChangedEx;
				if (collection == null) return true;

				collection.FireCollectionChanged(NotifyCollectionChangedAction.Add, args.Item, args.Index);
				return true;
			}, Constants.InterceptorsPriority.NotificationPriority);
		}
	}
}

/*
 * Builds object-edit actions on request. For a closed IObjectEditAction<X> it creates a new
 * ObjectEditAction<X> by reflection. Any other type, and every extra-action request, yields null,
 * and the key is ignored.
 */
#region Using Directives

using System;

#endregion

namespace SolmeTix.Actions.Objects {
	internal class ObjectEditActionProvider : IActionProvider {
		public IAction GetAction(Type actionType, string key) {
			if (!actionType.IsGenericType) {
				return null;
			}
			if (actionType.GetGenericTypeDefinition() != typeof(IObjectEditAction<>)) {
				return null;
			}
			Type objectType = actionType.GetGenericArgument(typeof(IObjectEditAction<>));
			Type type = typeof(ObjectEditAction<>).MakeGenericType(objectType);
			return (IAction)Activator.CreateInstance(type);
		}

		public IAction GetExtraAction(Type actionType, string key) {
			return null;
		}
	}
}

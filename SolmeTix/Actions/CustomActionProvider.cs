/*
 * Resolves a non-generic action type to an IAction instance from Type<IAction>.GetAllInstances()
 * whose runtime type matches exactly.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Validation;

namespace SolmeTix.Actions
{
    internal class CustomActionProvider : IActionProvider
    {
        IAction IActionProvider.GetAction(Type actionType, string key)
        {
            // Generic action types always give null, and neither lookup uses the key.
            if (actionType.IsGenericType)
                return null;

            IEnumerable<IAction> registeredActions = Type<IAction>.GetAllInstances();

            foreach (var item in registeredActions)
            {
                if(item.GetType() == actionType)
                    return item;
            }

            return null;
        }

        IAction IActionProvider.GetExtraAction(Type actionType, string key)
        {
            return null;
        }
    }

}

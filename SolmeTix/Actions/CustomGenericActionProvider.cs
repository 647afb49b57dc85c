/*
 * Creates actions for generic action types defined outside the assembly that holds
 * IActionProvider, using their parameterless constructor. Non-generic types, generics from that
 * assembly, and every extra-action request yield null.
 */
namespace SolmeTix.Actions {
    using System;


    class CustomGenericActionProvider : IActionProvider {
        IAction IActionProvider.GetAction(Type actionType, string key) {
            if (!actionType.IsGenericType) {
                return null;
            }
            if (actionType.GetGenericTypeDefinition().Assembly == typeof(IActionProvider).Assembly) {
                return null;
            }
            return (IAction)Activator.CreateInstance(actionType);
        }

        IAction IActionProvider.GetExtraAction(Type actionType, string key) {
            return null;
        }
    }
}

/*
 * Keeps the process-wide source of the current IActionManager and routes the static GetAction
 * calls through it. Until a provider is set, the first read of Current builds a manager from
 * DefaultActionManagerConfiguration, caches it and registers it with the service container.
 * SetActionManagerProvider replaces the source, registers the manager it returns and then raises
 * ProviderChanged.
 */
using System;
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions
{
    public static class ActionManager
    {
        private static Func<IActionManager> actionManagerProvider = DefaultActionManagerProvider;

        public static event Action ProviderChanged;

        public static IActionManager Current
        {
            get { return actionManagerProvider(); }
        }       

        public static ACTION GetAction<ACTION>() where ACTION : class, IAction
        {            
            return ActionManager.Current.GetAction<ACTION>();
        }

        public static ACTION GetAction<ACTION>(string name) where ACTION : class, IAction
        {
            return ActionManager.Current.GetAction<ACTION>(name);
        }

        public static void SetActionManagerProvider(Func<IActionManager> provider)
        {
            Guard.Null(() => provider);

            actionManagerProvider = provider;
            // The provider is called once here, so its manager is registered before any
            // ProviderChanged handler runs.
            Type<IServiceContainer>.GetInstance().RegisterInstance(provider());

            OnProviderChanged();
        }

        private static void OnProviderChanged()
        {
            ActionManager.ProviderChanged?.Invoke();
        }

        private static IActionManager DefaultActionManagerProvider()
        {
            var config = ServiceLocator.Current.GetInstance<DefaultActionManagerConfiguration>();
            IActionManager defaultActionManager = config.BuildActionManager();

            // Replacing the field makes later reads of Current return this same instance without
            // building it again.
            actionManagerProvider = () => defaultActionManager;
            ServiceLocator.Current.GetInstance<IServiceContainer>().RegisterInstance(defaultActionManager);

            return defaultActionManager;
        }
    }

}

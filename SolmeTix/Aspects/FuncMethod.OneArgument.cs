using System;
using System.ComponentModel.Composition.Hosting;
using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Utils;

namespace SolmeTix.Aspects
{
    /// <summary>
    /// <para>
    /// Экземпляры данного класса управляют методами, имеющими структуру <c>FUNC&lt;TYPE, ARG, RESULT&gt;</c>. Такие методы
    /// будут автоматически включены в процесс отладки.
    /// </para>
    /// </summary>
    public class FuncMethod<TYPE, ARG, RESULT>
    {
        private String _actionName;
        private Func<IMethodCallAction<TYPE, ARG, RESULT>> getMethodCallAction;

        /// <summary>
        /// If actionName is null, the method name is used.
        /// </summary>
        public FuncMethod(Func<TYPE, ARG, RESULT> method, String actionName) {
            System.ComponentModel.Composition.Hosting.CompositionContainer compositionContainer;
            System.ComponentModel.Composition.Hosting.CompositionBatch compositionBatch;

            Guard.Null<Func<TYPE, ARG, RESULT>>(() => method);

            _actionName = actionName ?? method.Method.Name;
            ResetAction();
            // Подписываемся на событие изменения провайдера.
            ActionManager.ProviderChanged +=
                new Action(ResetAction);

            #region Прямое управление композицией
            compositionContainer = ServiceLocator.Current.GetInstance<CompositionContainer>();
            compositionBatch = new CompositionBatch();
            // Exports a provider for this method under the action name into the shared container.
            // This lets the action manager resolve it.
            compositionBatch.AddExport<IActionProvider>(new MethodCallActionProvider<TYPE, ARG, RESULT>(method, method.Method, _actionName));
            compositionContainer.Compose(compositionBatch);
            #endregion
        }

        /// <summary>
        /// Cбрасывает текущее действие.
        /// </summary>
        private void ResetAction() {
            // The next Invoke looks the action up again through GetDefaultAction.
            getMethodCallAction = GetDefaultAction;
        }

        /// <summary>
        /// Создает метод, позволяющий извлечь действие.
        /// </summary>
        private IMethodCallAction<TYPE, ARG, RESULT> GetDefaultAction() {
            IMethodCallAction<TYPE, ARG, RESULT> action = ActionManager.Current.GetAction<IMethodCallAction<TYPE, ARG, RESULT>>(_actionName);
            // Caches the resolved action. Later calls return it without a lookup until the
            // provider changes.
            getMethodCallAction = () => action;

            return action;
        }

        /// <summary>
        /// Вызывает данный экземпляр класса <see cref="FuncMethod&lt;TYPE, ARG, RESULT&gt;"/> в качестве функтора, типа <c>TYPE -&gt; ARG -&gt; RESULT</c>.
        /// </summary>
        public RESULT Invoke(TYPE instance, ARG arg) {
            IMethodCallAction<TYPE, ARG, RESULT> action = getMethodCallAction();
            return action.Execute(new Pair<TYPE, ARG>(instance, arg));
        }
    }
}

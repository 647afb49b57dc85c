using System;
using System.Globalization;
using SolmeTix.Utils.Properties;

namespace SolmeTix.Events
{
    /// <summary>
    /// Подписка на событие: действие и фильтр, вызываемые в потоке публикации.
    /// </summary>
    public class EventSubscription<TYPE> : IEventSubscription
    {
        private readonly IDelegateReference _actionReference;
        private readonly IDelegateReference _filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            if (!(actionReference.Target is Action<TYPE>))
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    Resources.InvalidDelegateRerefenceTypeException, typeof(Action<TYPE>).FullName), "actionReference");
            if (!(filterReference.Target is Predicate<TYPE>))
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    Resources.InvalidDelegateRerefenceTypeException, typeof(Predicate<TYPE>).FullName), "filterReference");

            _actionReference = actionReference;
            _filterReference = filterReference;
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Returns null once the action or the filter has been collected.
        /// </summary>
        public virtual Action<object[]> GetExecutionStrategy()
        {
            var action = _actionReference.Target as Action<TYPE>;
            var filter = _filterReference.Target as Predicate<TYPE>;
            if (action == null || filter == null)
                return null;

            return arguments =>
            {
                var argument = (TYPE)arguments[0];
                if (filter(argument))
                    InvokeAction(action, argument);
            };
        }

        public virtual void InvokeAction(Action<TYPE> action, TYPE argument)
        {
            action(argument);
        }
    }
}

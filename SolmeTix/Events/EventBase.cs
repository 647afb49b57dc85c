using System;
using System.Collections.Generic;

namespace SolmeTix.Events
{
    /// <summary>
    /// Базовый класс события: хранит подписки и вызывает их при публикации.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (_subscriptions)
            {
                _subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Subscriptions whose delegates are gone are dropped before the others run.
        /// </summary>
        protected virtual void InternalPublish(params object[] arguments)
        {
            var strategies = new List<Action<object[]>>();
            lock (_subscriptions)
            {
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    var strategy = _subscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                        _subscriptions.RemoveAt(i);
                    else
                        strategies.Insert(0, strategy);
                }
            }

            foreach (var strategy in strategies)
            {
                strategy(arguments);
            }
        }
    }
}

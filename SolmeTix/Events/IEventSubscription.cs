using System;

namespace SolmeTix.Events
{
    /// <summary>
    /// Способ выполнения подписки.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// Событие будет переброшено в потом обработки события.
        /// </summary>
        PublisherThread,
        /// <summary>
        /// Событие будет переброшено в основной поток приложения.
        /// </summary>
        SubscriberAffinityThread,
        /// <summary>
        /// Событие будет обработано в новом потоке.
        /// </summary>
        BackgroundThread
    }

    /// <summary>
    /// A subscription held by the event system under a token.
    /// </summary>
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Returns the delegate that runs the handler with the event's arguments.
        /// </summary>
        Action<object[]> GetExecutionStrategy();
    }
}

using System;

namespace SolmeTix.Events
{
	/// <summary>
	/// Событие с данными; подписчики вызываются в потоке публикации.
	/// </summary>
	public class Event<TPayload> : EventBase
	{
		public SubscriptionToken Subscribe(Action<TPayload> action)
		{
			return Subscribe(action, false);
		}

		public virtual SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
		{
			IDelegateReference actionReference =
				new DelegateReference( action, keepSubscriberReferenceAlive );
			IDelegateReference filterReference =
				new DelegateReference( new Predicate<TPayload>( x => true ), true );

			return InternalSubscribe( new EventSubscription<TPayload>( actionReference, filterReference ) );
		}

		public virtual void Publish(TPayload payload)
		{
			InternalPublish( new object[] { payload } );
		}
	}
}

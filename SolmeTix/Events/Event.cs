/*
 * Parameterless event built on EventBase. Each Action subscriber and its filter are wrapped to
 * take EmptyArgs, held through a strong or weak DelegateReference, placed in the subscription type
 * the thread option selects and registered with InternalSubscribe. Publish delivers the single
 * EmptyArgs instance. Unsubscribe and Contains throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace SolmeTix.Events
{
	public class Event : EventBase
	{
		/// <summary>
		/// Keys are held weakly, so an entry and its wrapper list disappear once the key is
		/// collected.
		/// </summary>
		private static readonly ConditionalWeakTable<object, List<Delegate>> _wrappers =
			new ConditionalWeakTable<object, List<Delegate>>();

		public SubscriptionToken Subscribe(Action action)
		{
			return Subscribe(action, ThreadOption.PublisherThread);
		}

		public SubscriptionToken Subscribe(Action action, ThreadOption threadOption)
		{
			return Subscribe(action, threadOption, false);
		}

		public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive)
		{
			return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive );
		}

		public SubscriptionToken Subscribe(Action action, ThreadOption threadOption, 
			bool keepSubscriberReferenceAlive )
		{
			// The default filter accepts every publish.
			return Subscribe( action, threadOption, keepSubscriberReferenceAlive, () => true );
		}

		public virtual SubscriptionToken Subscribe( 
			Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, 
			Func<bool> filter )
		{
			// A new closure is made on each call, so when the reference is not kept alive, only
			// the wrapper table holds it.
			Action<EmptyArgs> castAction = x => action();
			Predicate<EmptyArgs> castFilter = x => filter();

			// The wrappers are kept alive as long as the subscriber's target (this event for a
			// static method), so a weak subscription is lost only with its target.
			if ( !keepSubscriberReferenceAlive )
				lock ( _wrappers )
					_wrappers.GetOrCreateValue( action.Target ?? this ).Add( castAction );

			IDelegateReference actionReference =
				new DelegateReference( castAction, keepSubscriberReferenceAlive );
			IDelegateReference filterReference =
				new DelegateReference( castFilter, keepSubscriberReferenceAlive );

			EventSubscription<EmptyArgs> result;

			switch ( threadOption )
			{
				case ThreadOption.BackgroundThread:
					result = new BackgroundEventSubscription<EmptyArgs>( 
						actionReference, filterReference );
					break;

				case ThreadOption.SubscriberAffinityThread:
					// The context is captured at subscribe time and is null on a thread that has
					// none.
					result = new SubscriberAffinityEventSubscription<EmptyArgs>( 
						actionReference, filterReference, SynchronizationContext.Current );
					break;

				case ThreadOption.PublisherThread:
				// Any other option value falls back to delivery on the publisher's thread.
				default:
					result = new EventSubscription<EmptyArgs>( 
						actionReference, filterReference );
					break;
			}			

			return InternalSubscribe( result );			
		}		

		public virtual void Publish()
		{
			InternalPublish( new[]{EmptyArgs.Instance} );
		}

		public virtual void Unsubscribe( Action subscriber )
		{
			throw new NotSupportedException();
		}

		public virtual bool Contains( Action subscriber )
		{
			throw new NotSupportedException();
		}
	}
}

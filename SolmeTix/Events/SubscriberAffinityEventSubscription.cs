/*
 * Runs a subscriber's action on the publishing thread, or posts it to a supplied
 * SynchronizationContext to run there.
 */
using System;
using System.Threading;

namespace SolmeTix.Events
{
  internal class SubscriberAffinityEventSubscription<TYPE> : EventSubscription<TYPE>
  {
    private SynchronizationContext _context;

    public SubscriberAffinityEventSubscription( IDelegateReference actionReference,
      IDelegateReference filterReference , SynchronizationContext context )
      : base( actionReference, filterReference )
    {
      _context = context;
    }

    public override void InvokeAction( Action<TYPE> action, TYPE argument )
    {
      if ( _context != null )
      {
        // Post queues the call and returns at once; the lambda captures action and argument, so
        // the state passed is null.
        _context.Post( arg => action( argument ), null );
      }
      else
      {
        action( argument );
      }
    }
  }
}

/*
 * Keeps arbitrary values by key in a dictionary. On disposal it disposes each stored value that
 * implements IDisposable and empties the store; after that, lookups, removals and clearing throw
 * ObjectDisposedException.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Utils
{
  public class SimpleContextStorage : IContextStorage, IDisposable
  {
    private readonly IDictionary<object, object> _storage = new Dictionary<object, object>();
    private bool _isDisposed;

    public void AddOrReplace( object key, object value )
    {
      // Replaces any existing value for the key without disposing the old one.
      _storage[key] = value;
    }

    public bool TryGetValue( object key, out object value )
    {
      GuardDisposed();
      return _storage.TryGetValue( key, out value );
    }

    public bool Remove( object key )
    {
      GuardDisposed();
      return _storage.Remove( key );
    }

    public void Clear()
    {
      GuardDisposed();
      _storage.Clear();
    }

    private void GuardDisposed()
    {
      if (_isDisposed)
      {
        throw new ObjectDisposedException( "context" );
      }
    }

    public void Dispose()
    {
      // Repeated calls return here, so stored values are disposed only once.
      if (_isDisposed)
      {
        return;
      }

      _isDisposed = true;
      foreach ( var value in _storage.Values )
      {
        var disposable = value as IDisposable;
        if (disposable != null)
        {
          disposable.Dispose();
        }
      }
      _storage.Clear();
    }
  }
}

/*
 * Scope object that enters an upgradable read lock when constructed and exits it on disposal or
 * finalization. The interlocked flag lets only the first Dispose call exit the lock.
 */
using System;
using System.Threading;

namespace SolmeTix.Utils.Threading
{
	public class UpgradableReadLock : IDisposable
	{
		private int _isDisposed;
		private readonly Lock _lock;

		public UpgradableReadLock( Lock @lock )
		{
			_lock = @lock;
			_lock.EnterUpgradableReadLock();
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		protected virtual void Dispose(bool disposing)
		{
			if (Interlocked.CompareExchange(ref _isDisposed, 1, 0) == 0)
			{
				_lock.ExitUpgradableReadLock();
			}
		}

		~UpgradableReadLock()
		{
			Dispose(false);
		}
	}
}

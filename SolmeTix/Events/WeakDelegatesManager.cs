/*
 * Keeps delegate listeners wrapped in DelegateReference and invokes all of them with the same
 * arguments. Entries whose Target has become null are dropped during removal and before each
 * raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Events
{
    internal class WeakDelegatesManager
    {
        private readonly List<DelegateReference> _listeners = new List<DelegateReference>();

        public void AddListener(Delegate listener)
        {
            _listeners.Add(new DelegateReference(listener, false));
        }

        public void RemoveListener(Delegate listener)
        {
            // Entries whose target is null are purged too, so every removal also works as a
            // cleanup pass.
            _listeners.RemoveAll(reference =>
                                     {
                                         var referenced = reference.Target;
                                         return listener.Equals(referenced) || referenced == null;
                                     });
        }

        public void Raise(params object[] args)
        {
            _listeners.RemoveAll(listener => listener.Target == null);
            // ToList takes a snapshot, so handlers may add or remove listeners while the raise is
            // running. The null check covers a target lost after the purge above.
            foreach (var listener in _listeners.ToList().Select(listener => listener.Target))
                if (listener != null)
                    listener.DynamicInvoke(args);
        }
    }
}

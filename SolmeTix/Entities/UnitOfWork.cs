/*
 * Forwards SubmitChanges and Dispose to an IUnitOfWork from Type<IUnitOfWork>.GetInstance(). The
 * private constructor leaves Start as the only way to create one.
 */
using System;

namespace SolmeTix.Entities {
    public class UnitOfWork : IUnitOfWork {
        readonly IUnitOfWork _inner;

        public static UnitOfWork Start() {
            return new UnitOfWork(Type<IUnitOfWork>.GetInstance());
        }

        UnitOfWork(IUnitOfWork inner) {
            _inner = inner;
        }

        public void SubmitChanges() {
            _inner.SubmitChanges();
        }
        
        public void Dispose() {
            _inner.Dispose();
        }
    }
}

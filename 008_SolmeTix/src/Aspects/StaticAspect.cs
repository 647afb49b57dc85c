using System;

namespace SolmeTix.Aspects
{
    public abstract class StaticAspect<T>
    {
        /// <summary>
        /// ThreadStatic has no effect on an instance field, so the owner is shared by every thread
        /// that uses this instance.
        /// </summary>
        [ThreadStatic]
        private T _owner;

        public void BeginInvocation(T owner)
        {
            _owner = owner;
        }

        public void EndInvocation()
        {
            _owner = default(T);
        }

        protected T Owner
        {
            get { return _owner; }
        }
    }
}

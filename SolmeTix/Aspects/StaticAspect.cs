using System;

namespace SolmeTix.Aspects
{
    public abstract class StaticAspect<T>
    {
        /// <summary>
        /// The owner is held per thread, so each thread sees only the owner it set.
        /// </summary>
        [ThreadStatic]
        private static T _owner;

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

/*
 * Builds metadata parameters once, on behalf of an owning metadata object. Build records the
 * owner, passes the object returned by GetObjectToBuild to ConventionsService.ApplyTo, and only
 * then marks the parameter as built. Derived classes can call CheckBuilded to refuse work once
 * that mark is set.
 */
using System;
using SolmeTix.Conventions;

using global::SolmeTix.Utils;

namespace SolmeTix.Metadata
{
    public abstract class MetadataParameter<T>
        where T : Metadata<T>
    {
        private bool _isBuilded;

        public T Owner
        {
            get; private set;
        }

        private bool IsBuilded
        {
            get { return _isBuilded; }
        }

        /// <summary>
        /// A second call on an already built parameter throws. The flag is set only after ApplyTo
        /// returns, so an exception from the conventions leaves the parameter unbuilt and Build can
        /// be called again.
        /// </summary>
        internal void Build(T owner)
        {
            if (IsBuilded)
            {
                throw new InvalidOperationException("Detected circular call for paramemetr '{0}'"
                    .SetArguments(this));
            }

            Owner = owner;
            var instanceToBuild = GetObjectToBuild();

            ConventionsService.ApplyTo(instanceToBuild);

            _isBuilded = true;
        }

        /// <summary>
        /// Derived classes may return another object, and conventions are then applied to that
        /// object instead of the parameter itself.
        /// </summary>
        protected virtual object GetObjectToBuild()
        {
            return this;
        }

        #region Object

        public override string ToString()
        {
            return "Metadata parameter '{0}'".SetArguments(GetType().Name);
        }

        #endregion

        /// <summary>
        /// Throws MetadataParameterAlreadyBuildedException once Build has completed, and returns
        /// quietly before that.
        /// </summary>
        protected void CheckBuilded()
        {
            if (IsBuilded)
            {
                throw new MetadataParameterAlreadyBuildedException();
            }
        }
    }
}

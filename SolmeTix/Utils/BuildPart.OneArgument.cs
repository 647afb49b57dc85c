namespace SolmeTix.Utils
{
    /// <summary>
    /// Build part base class.
    /// </summary>
    public abstract class BuildPart<ITEM, ARG> : IBuildPartOld
    {
        /// <summary>
        /// Whether or not this part can build the specified object.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="arg">The args.</param>
        /// <returns>True if able to build.</returns>
        protected abstract bool CanBuild(ITEM item, ARG arg);

        /// <summary>
        /// Builds the specified object.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="arg">The args.</param>
        protected abstract void Build(ITEM item, ARG arg);

        /// <summary>
        /// Gets the priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public virtual int Priority
        {
            get
            {
                // Parts that do not override this all share priority 0.
                return 0;
            }
        }

        /// <summary>
        /// Adapts untyped calls. The call needs exactly one argument and a non-null object of type
        /// ITEM; a null argument is passed through when ARG admits null, and gives false otherwise.
        /// </summary>
        bool IBuildPartOld.CanBuild(object obj, params object[] args)
        {
            if (args.Length != 1)
            {
                return false;
            }

            if (obj == null)
            {
                return false;
            }

            if (!(obj is ITEM))
            {
                return false;
            }

            if ((args[0] == null) ? (default(ARG) != null) : !(args[0] is ARG))
            {
                return false;
            }

            return this.CanBuild((ITEM)obj, (ARG)args[0]);
        }

        /// <summary>
        /// No checks are repeated here, so it relies on CanBuild having returned true first;
        /// otherwise the casts throw. The same object is returned.
        /// </summary>
        object IBuildPartOld.Build(object obj, params object[] args)
        {
            this.Build((ITEM)obj, (ARG)args[0]);
            return obj;
        }
    }
}

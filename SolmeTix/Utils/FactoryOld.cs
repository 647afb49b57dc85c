namespace SolmeTix.Utils
{
    public abstract class Factory<RESULT> : ContentBuilder, IFactory<RESULT>
    {
        public abstract bool CanBuild();
        public abstract RESULT Build();
    }

    /// <summary>
    /// An older-style factory that accepts only a null obj and exactly one argument, which is an ARG,
    /// or null where ARG admits null.
    /// </summary>
    public abstract class FactoryOld<RESULT, ARG> : IBuildPartOld
    {
        protected abstract bool CanBuild(ARG arg);
        protected abstract RESULT Build(ARG arg);

        public virtual int Priority { get { return 0; } }

        bool IBuildPartOld.CanBuild(object obj, params object[] args)
        {
            if (args.Length != 1) return false;
            if (obj != null) return false;
            // A null args[0] is refused for a value-type ARG, which can't be unboxed from null.
            if (args[0] == null ? default(ARG) != null : !(args[0] is ARG)) return false;
            return CanBuild((ARG)args[0]);
        }

        object IBuildPartOld.Build(object obj, params object[] args)
        {
            // Build does not check the argument again; the caller must have called CanBuild first.
            return Build((ARG) args[0]);
        }
    }
}

namespace SolmeTix.Utils
{
    /// <summary>
    /// An older-style factory that accepts only a null obj and no arguments.
    /// </summary>
    public abstract class FactoryOld<RESULT> : IBuildPartOld
    {
        protected abstract bool CanBuild();
        protected abstract RESULT Build();

        public virtual int Priority { get { return 0; } }

        bool IBuildPartOld.CanBuild(object obj, params object[] args)
        {
            if (args.Length != 0) return false;
            if (obj != null) return false;
            return CanBuild();
        }

        object IBuildPartOld.Build(object obj, params object[] args)
        {
            return Build();
        }
    }

    /// <summary>
    /// An older-style factory that accepts only a null obj and exactly two arguments, each of its
    /// type, or null where the type admits null.
    /// </summary>
    public abstract class FactoryOld<RESULT, ARG1, ARG2> : IBuildPartOld
    {
        protected abstract bool CanBuild(ARG1 arg1, ARG2 arg2);
        protected abstract RESULT Build(ARG1 arg1, ARG2 arg2);

        public virtual int Priority { get { return 0; } }

        bool IBuildPartOld.CanBuild(object obj, params object[] args)
        {
            if (args.Length != 2) return false;
            if (obj != null) return false;
            if (args[0] == null ? default(ARG1) != null : !(args[0] is ARG1)) return false;
            if (args[1] == null ? default(ARG2) != null : !(args[1] is ARG2)) return false;
            return CanBuild((ARG1)args[0], (ARG2)args[1]);
        }

        object IBuildPartOld.Build(object obj, params object[] args)
        {
            return Build((ARG1)args[0], (ARG2)args[1]);
        }
    }

    /// <summary>
    /// An older-style factory that accepts only a null obj and exactly three arguments, each of its
    /// type, or null where the type admits null.
    /// </summary>
    public abstract class FactoryOld<RESULT, ARG1, ARG2, ARG3> : IBuildPartOld
    {
        protected abstract bool CanBuild(ARG1 arg1, ARG2 arg2, ARG3 arg3);
        protected abstract RESULT Build(ARG1 arg1, ARG2 arg2, ARG3 arg3);

        public virtual int Priority { get { return 0; } }

        bool IBuildPartOld.CanBuild(object obj, params object[] args)
        {
            if (args.Length != 3) return false;
            if (obj != null) return false;
            if (args[0] == null ? default(ARG1) != null : !(args[0] is ARG1)) return false;
            if (args[1] == null ? default(ARG2) != null : !(args[1] is ARG2)) return false;
            if (args[2] == null ? default(ARG3) != null : !(args[2] is ARG3)) return false;
            return CanBuild((ARG1)args[0], (ARG2)args[1], (ARG3)args[2]);
        }

        object IBuildPartOld.Build(object obj, params object[] args)
        {
            return Build((ARG1)args[0], (ARG2)args[1], (ARG3)args[2]);
        }
    }
}

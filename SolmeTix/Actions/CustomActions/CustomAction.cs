/*
 * Makes an executable action out of a delegate and a name. The base class's ExecuteCore hook and
 * the explicit interface method both call that same delegate. MethodCallAction adds only the
 * IMethodCallAction interface and reuses the constructor.
 */
using System;

namespace SolmeTix.Actions.CustomActions
{
    internal class CustomAction<ARGS, RESULT> : ExecutableAction<ARGS, RESULT>, ICustomAction<ARGS, RESULT>
    {
        public CustomAction(Func<ARGS, RESULT> core, string name)
        {
            _core = core;
            Name = name;
        }

        #region ICustomAction<ARGS, RESULT> impl

        public string Name { get; private set; }

        protected override RESULT ExecuteCore(ARGS args)
        {
            return _core(args);
        }

        /// <summary>
        /// Calls the delegate directly rather than going through ExecutableAction's own execution
        /// path.
        /// </summary>
        RESULT ICustomAction<ARGS, RESULT>.ExecuteCore(ARGS args)
        {
            return _core(args);
        }

        #endregion

        private readonly Func<ARGS, RESULT> _core;
    }
    
    internal class MethodCallAction<INSTANCE, RESULT> : CustomAction<INSTANCE, RESULT>, IMethodCallAction<INSTANCE, RESULT>
    {
        public MethodCallAction(Func<INSTANCE, RESULT> core, string name)
            : base(core, name)
        {
        }
    }
}

/*
 * Adapts delegates that take a target plus one to three arguments into single-argument custom
 * actions. Each constructor wraps the delegate in a lambda that unpacks a Pair, Triple or Quad in
 * item order, calls it, and passes the name to the base.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions.CustomActions
{
    /// <summary>
    /// Method call actions carry the target and arguments bundled as one tuple-like argument.
    /// </summary>
    class MethodCallAction<TYPE, ARGS, RESULT>
        : CustomAction<Pair<TYPE, ARGS>, RESULT>, IMethodCallAction<TYPE, ARGS, RESULT>
    {
        /// <summary>
        /// Item1 is the target; Item2 is the whole argument value, passed to core unchanged.
        /// </summary>
        public MethodCallAction(Func<TYPE, ARGS, RESULT> core, string name)
            : base(p => core(p.Item1, p.Item2), name)
        {
        }
    }

    class MethodCallAction<TYPE, ARG1, ARG2, RESULT>
        : CustomAction<Triple<TYPE, ARG1, ARG2>, RESULT>, IMethodCallAction<TYPE, ARG1, ARG2, RESULT>
    {
        public MethodCallAction(Func<TYPE, ARG1, ARG2, RESULT> core, string name)
            : base(p => core(p.Item1, p.Item2, p.Item3), name)
        {
        }
    }

    class MethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>
        : CustomAction<Quad<TYPE, ARG1, ARG2, ARG3>, RESULT>, IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>
    {
        /// <summary>
        /// Item4 maps to the third argument, since Item1 holds the target.
        /// </summary>
        public MethodCallAction(Func<TYPE, ARG1, ARG2, ARG3, RESULT> core, string name)
            : base(p => core(p.Item1, p.Item2, p.Item3, p.Item4), name)
        {
        }
    }
}

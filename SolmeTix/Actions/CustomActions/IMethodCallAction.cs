using SolmeTix.Utils;

namespace SolmeTix.Actions.CustomActions
{
    /// <summary>
    /// Method call actions carry the target and arguments bundled as one tuple-like argument.
    /// </summary>
    public interface IMethodCallAction<TYPE, RESULT> : ICustomAction<TYPE, RESULT>
    {
    }

    public interface IMethodCallAction<TYPE, ARG, RESULT> : ICustomAction<Pair<TYPE, ARG>, RESULT>
    {
    }

    public interface IMethodCallAction<TYPE, ARG1, ARG2, RESULT> : ICustomAction<Triple<TYPE, ARG1, ARG2>, RESULT>
    {
    }

    public interface IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT> : ICustomAction<Quad<TYPE, ARG1, ARG2, ARG3>, RESULT>
    {
    }
}

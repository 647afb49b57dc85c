using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions.CustomActions
{
    /// <summary>
    /// Lets a method-call action on T be used as an action on the base type or interface I; it
    /// supports only adding interceptors.
    /// </summary>
    internal abstract class CustomTemporaryActionWrapper<ARGS, IARGS, RESULT> : ICustomAction<IARGS, RESULT>
    {
        private readonly ICustomAction<ARGS, RESULT> _action;

        protected CustomTemporaryActionWrapper(ICustomAction<ARGS, RESULT> action)
        {
            _action = action;
        }

        protected abstract IARGS ToBase(ARGS args);

        /// <summary>
        /// The cast to T throws when an interceptor passes on an instance that is not a T.
        /// </summary>
        protected abstract ARGS FromBase(IARGS args);

        public string Name
        {
            get { return _action.Name; }
        }

        public IActionValidator Validator
        {
            get { return _action.Validator; }
        }

        public RESULT ExecuteCore(IARGS args)
        {
            throw new InvalidOperationException();
        }

        public RESULT Execute(IARGS actionArgs)
        {
            throw new InvalidOperationException();
        }

        public void AddInterceptor(ActionInterceptor<IARGS, RESULT> interceptor, int priority)
        {
            _action.AddInterceptor((args, inner) => interceptor(ToBase(args), x => inner(FromBase(x))), priority);
        }

        /// <summary>
        /// Interceptors added through this wrapper cannot be removed.
        /// </summary>
        public void RemoveInterceptor(ActionInterceptor<IARGS, RESULT> interceptor)
        {
        }
    }

    internal class MethodCallTemporaryActionWrapper<T, RESULT, I> : CustomTemporaryActionWrapper<T, I, RESULT>, IMethodCallAction<I, RESULT>
        where T : I
    {
        public MethodCallTemporaryActionWrapper(IMethodCallAction<T, RESULT> action) : base(action) { }

        protected override I ToBase(T x) { return x; }

        protected override T FromBase(I x) { return (T)x; }
    }

    internal class MethodCallTemporaryActionWrapper<T, ARG, RESULT, I> : CustomTemporaryActionWrapper<Pair<T, ARG>, Pair<I, ARG>, RESULT>, IMethodCallAction<I, ARG, RESULT>
        where T : I
    {
        public MethodCallTemporaryActionWrapper(IMethodCallAction<T, ARG, RESULT> action) : base(action) { }

        protected override Pair<I, ARG> ToBase(Pair<T, ARG> x) { return new Pair<I, ARG>(x.Item1, x.Item2); }

        protected override Pair<T, ARG> FromBase(Pair<I, ARG> x) { return new Pair<T, ARG>((T)x.Item1, x.Item2); }
    }

    internal class MethodCallTemporaryActionWrapper<T, ARG1, ARG2, RESULT, I> : CustomTemporaryActionWrapper<Triple<T, ARG1, ARG2>, Triple<I, ARG1, ARG2>, RESULT>, IMethodCallAction<I, ARG1, ARG2, RESULT>
        where T : I
    {
        public MethodCallTemporaryActionWrapper(IMethodCallAction<T, ARG1, ARG2, RESULT> action) : base(action) { }

        protected override Triple<I, ARG1, ARG2> ToBase(Triple<T, ARG1, ARG2> x) { return new Triple<I, ARG1, ARG2>(x.Item1, x.Item2, x.Item3); }

        protected override Triple<T, ARG1, ARG2> FromBase(Triple<I, ARG1, ARG2> x) { return new Triple<T, ARG1, ARG2>((T)x.Item1, x.Item2, x.Item3); }
    }

    internal class MethodCallTemporaryActionWrapper<T, ARG1, ARG2, ARG3, RESULT, I> : CustomTemporaryActionWrapper<Quad<T, ARG1, ARG2, ARG3>, Quad<I, ARG1, ARG2, ARG3>, RESULT>, IMethodCallAction<I, ARG1, ARG2, ARG3, RESULT>
        where T : I
    {
        public MethodCallTemporaryActionWrapper(IMethodCallAction<T, ARG1, ARG2, ARG3, RESULT> action) : base(action) { }

        protected override Quad<I, ARG1, ARG2, ARG3> ToBase(Quad<T, ARG1, ARG2, ARG3> x) { return new Quad<I, ARG1, ARG2, ARG3>(x.Item1, x.Item2, x.Item3, x.Item4); }

        protected override Quad<T, ARG1, ARG2, ARG3> FromBase(Quad<I, ARG1, ARG2, ARG3> x) { return new Quad<T, ARG1, ARG2, ARG3>((T)x.Item1, x.Item2, x.Item3, x.Item4); }
    }
}

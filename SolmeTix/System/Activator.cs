/*
 * Creates instances of TYPE through the concrete type that the ITypeProvider instance maps TYPE to
 * for a context string. The static GetConstructor overloads resolve that type and ask
 * ReflectionHelper for a constructor delegate on every call. An Activator instance instead
 * resolves lazily on first use and then keeps a cached delegate.
 */
using System;
using System.Collections.Generic;

using SolmeTix.Conventions;
using SolmeTix.Utils;

namespace System
{
    /// <summary>
    /// Instances start with factory fields pointing at DefaultFactory and DefaultFactoryWithParams.
    /// Each of those replaces its own field on the first call, so later calls of New skip type
    /// resolution.
    /// </summary>
    public sealed class Activator<TYPE>
    {
        private readonly string _context;
        private Func<TYPE> _createInstanceDefault;
        private Func<IDictionary<string, object>, TYPE> _createInstance;

        /// <summary>
        /// Resolves the concrete type anew on each call, because nothing is cached at this level.
        /// </summary>
        private static Type GetActivationType(string context)
        {
            var typeProvider = Type<ITypeProvider>.GetInstance();
            return typeProvider.GetRealType<TYPE>(context);
        }

        
        /// <summary>
        /// The returned delegate casts the object built by the reflected constructor back to TYPE.
        /// This overload and the four below differ only in how many constructor arguments they
        /// take.
        /// </summary>
        public static Func<ARG, TYPE> GetConstructor<ARG>(string context)
        {
            Type type = GetActivationType(context);
            var ctor = ReflectionHelper.GetConstructor<ARG>(type);
            return x => (TYPE)ctor(x);
        }

        public static Func<ARG1, ARG2, TYPE> GetConstructor<ARG1, ARG2>(string context)
        {
            Type type = GetActivationType(context);
            var ctor = ReflectionHelper.GetConstructor<ARG1, ARG2>(type);
            return (x1, x2) => (TYPE)ctor(x1, x2);
        }

        public static Func<ARG1, ARG2, ARG3, TYPE> GetConstructor<ARG1, ARG2, ARG3>(string context)
        {
            Type type = GetActivationType(context);
            var ctor = ReflectionHelper.GetConstructor<ARG1, ARG2, ARG3>(type);
            return (x1, x2, x3) => (TYPE)ctor(x1, x2, x3);
        }

        public static Func<ARG1, ARG2, ARG3, ARG4, TYPE> GetConstructor<ARG1, ARG2, ARG3, ARG4>(string context)
        {
            Type type = GetActivationType(context);
            var ctor = ReflectionHelper.GetConstructor<ARG1, ARG2, ARG3, ARG4>(type);
            return (x1, x2, x3, x4) => (TYPE)ctor(x1, x2, x3, x4);
        }
        public static Func<ARG1, ARG2, ARG3, ARG4, ARG5, TYPE> GetConstructor<ARG1, ARG2, ARG3, ARG4, ARG5>(string context)
        {
            Type type = GetActivationType(context);
            var ctor = ReflectionHelper.GetConstructor<ARG1, ARG2, ARG3, ARG4, ARG5>(type);
            return (x1, x2, x3, x4, x5) => (TYPE)ctor(x1, x2, x3, x4, x5);
        }
 

        /// <summary>
        /// Internal, so only code in this assembly can create activators; the context is fixed for
        /// the activator's lifetime.
        /// </summary>
        internal Activator(string context)
        {
            _context = context;

            _createInstance = DefaultFactoryWithParams;
            _createInstanceDefault = DefaultFactory;
        }

        /// <summary>
        /// Runs only on the first New(args) call: it resolves the type, finds a constructor taking
        /// IDictionary&lt;string, object&gt;, stores a delegate calling it in _createInstance, and
        /// builds the first instance with it.
        /// </summary>
        private TYPE DefaultFactoryWithParams(IDictionary<string, object> parameters)
        {
            var typeProvider = Type<ITypeProvider>.GetInstance();
            Type type = typeProvider.GetRealType<TYPE>(_context);

            var ctor = ReflectionHelper.GetConstructor<IDictionary<string, object>>(type);

            _createInstance = x => (TYPE)ctor(x);
            return _createInstance(parameters);
        }

        /// <summary>
        /// Same one-time swap as DefaultFactoryWithParams, using the parameterless constructor and
        /// _createInstanceDefault.
        /// </summary>
        private TYPE DefaultFactory()
        {
            var typeProvider = Type<ITypeProvider>.GetInstance();
            Type type = typeProvider.GetRealType<TYPE>(_context);

            var ctor = ReflectionHelper.GetConstructor(type);

            _createInstanceDefault = () => (TYPE)ctor();
            return _createInstanceDefault();
        }

        public string Context { get { return _context; } }

        public TYPE New()
        {
            return _createInstanceDefault();
        }

        /// <summary>
        /// Creates the object with the parameterless constructor and runs init on it before
        /// returning it. If init throws, the object is not returned.
        /// </summary>
        public TYPE New(Action<TYPE> init)
        {
            var result = _createInstanceDefault();
            init(result);

            return result;
        }

        /// <summary>
        /// The whole dictionary goes to the type's dictionary-taking constructor, unchanged.
        /// </summary>
        public TYPE New(IDictionary<string, object> args)
        {
            return _createInstance(args);
        }
    }
}

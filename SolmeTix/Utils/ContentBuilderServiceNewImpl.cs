/*
 * Builds content and creates objects by running build parts grouped under a context string. The
 * constructor collects the parts offered by the container and the service locator, parses each
 * into an IBuildPart, groups them by context and puts each group in dependency order. Build and
 * Create then pick the parts whose IsValidArgumentTypes accepts the call's runtime types and cache
 * that pick in nested dictionaries. They split the arguments into fixed leading slots plus a rest
 * array before asking each part CanBuild; Build runs every willing part, Create returns the first
 * one's result.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using SolmeTix;

namespace SolmeTix.Utils
{
    [Export(typeof(IContentBuilderService))]
    class ContentBuilderServiceNewImpl : IContentBuilderService
    {
        /// <summary>
        /// Context to its parts, in dependency order once the constructor finishes; the cached
        /// lists below are filtered from these lists in this order.
        /// </summary>
        private readonly Dictionary<string, List<IBuildPart>> _builders = new Dictionary<string, List<IBuildPart>>();
        
        /// <summary>
        /// Cache for Build: context, then node type (or _nullNodeKey for a null node), then
        /// argument types, to the parts whose argument types were accepted.
        /// </summary>
        private readonly Dictionary<string, Dictionary<object, Dictionary<ArgsKey, List<IBuildPart>>>> _contentBuildersMap =
            new Dictionary<string, Dictionary<object, Dictionary<ArgsKey, List<IBuildPart>>>>();

        /// <summary>
        /// Cache for Create: context, then requested result type, then argument types, to the
        /// accepted parts.
        /// </summary>
        private readonly Dictionary<string, Dictionary<Type, Dictionary<ArgsKey, List<IBuildPart>>>>
            _factoryMap =
                new Dictionary<string, Dictionary<Type, Dictionary<ArgsKey, List<IBuildPart>>>>();

        public ContentBuilderServiceNewImpl()
        {
            // Parts come from two sources: container exports under the BuildPartAttribute.Context
            // contract name, and IBuildPart instances from the service locator.
            var all = ServiceLocator.Current.GetInstance<CompositionContainer>()
                .GetExportedValues<object>(BuildPartAttribute.Context)
                .Concat(ServiceLocator.Current.GetAllInstances<IBuildPart>());

            var parser = ServiceLocator.Current.GetInstance<IBuildPartParser>();
            all.ForEach(x =>
                            {
                                IBuildPart part;
                                // Any object the parser rejects stops construction with
                                // InvalidOperationException naming that object.
                                if (!parser.TryParse(x, out part))
                                {
                                    throw new InvalidOperationException("Build part {0} can not be parsed".FormatWith(x));
                                }
                                _builders.FindOrAdd(part.Context, () => new List<IBuildPart>()).Add(part);
                            });

            //Solve Dependency and reorder
            _builders.Values.ForEach(SolveDependencyAndReorder);
        }

        /// <summary>
        /// Runs every cached part for this context, node type and argument types whose CanBuild
        /// accepts the call; with no matching part nothing happens.
        /// </summary>
        public void Build(string context, object node, params object[] args)
        {
            // The key is the node's runtime type, not the node itself, so all nodes of one type
            // share a cached list.
            object nodeKey = node == null ? _nullNodeKey : node.GetType();
            // The shared empty key equals a key built from a zero-length array, so both forms
            // reach the same entry.
            ArgsKey argsKey = args.Length == 0 ? _emptyArgsKey : new ArgsKey(args);

            // Each cache level is created on first use, so even a context without parts gets an
            // entry holding an empty list.
            Dictionary<object, Dictionary<ArgsKey, List<IBuildPart>>> nodeMap = _contentBuildersMap.FindOrDefault(context);
            if (nodeMap == null)
            {
                nodeMap = new Dictionary<object, Dictionary<ArgsKey, List<IBuildPart>>>();
                _contentBuildersMap.Add(context, nodeMap);
            }

            Dictionary<ArgsKey, List<IBuildPart>> argsMap = nodeMap.FindOrDefault(nodeKey);
            if (argsMap == null)
            {
                argsMap = new Dictionary<ArgsKey, List<IBuildPart>>();
                nodeMap.Add(nodeKey, argsMap);
            }

            List<IBuildPart> builders = argsMap.FindOrDefault(argsKey);
            // Only the first call with a new combination scans the context's parts; later calls
            // reuse this list without asking IsValidArgumentTypes again.
            if (builders == null)
            {
                builders = new List<IBuildPart>();
                argsMap.Add(argsKey, builders);

                List<IBuildPart> contextParts = _builders.FindOrDefault(context, _empty);
                foreach (IBuildPart part in contextParts)
                {
                    Type[] argTypes = new Type[args.Length + 1];
                    // Slot 0 holds the node type and the rest the argument types, each null for a
                    // null value; node "x" with args (1, null) gives [String, Int32, null].
                    argTypes[0] = node == null ? null : node.GetType();
                    for (int i = 0; i < args.Length; i++)
                    {
                        argTypes[i+1] = args[i] == null ? null : args[i].GetType();
                    }

                    if (part.IsValidArgumentTypes(argTypes, null))
                    {
                        builders.Add(part);
                    }
                }

            }

            {
                //Start build content
                object arg1, arg2;
                // The first two args become arg1 and arg2; with more than two, the array passed on
                // holds everything after the second element.
                args = ConvertContentBuilderArgs(args, out arg1, out arg2);
                foreach (IBuildPart b in builders)
                {
                    // CanBuild is still asked on every call, since the cached filter looked only
                    // at types, not values.
                    if (b.CanBuild(node, arg1, arg2, args))
                    {
                        b.Build(node, arg1, arg2, args);
                    }
                }
            }
        }

       
        /// <summary>
        /// Returns the result of the first cached part, in dependency order, whose CanBuild accepts
        /// the arguments, or null when none does.
        /// </summary>
        public object Create(string context, Type resultType, params object[] args)
        {
            ArgsKey argsKey = args.Length == 0 ? _emptyArgsKey : new ArgsKey(args);

            Dictionary<Type, Dictionary<ArgsKey, List<IBuildPart>>> typeMap = _factoryMap.FindOrDefault(context);
            if (typeMap == null)
            {
                typeMap = new Dictionary<Type, Dictionary<ArgsKey, List<IBuildPart>>>();
                _factoryMap.Add(context, typeMap);
            }

            Dictionary<ArgsKey, List<IBuildPart>> argsMap = typeMap.FindOrDefault(resultType);
            if (argsMap == null)
            {
                argsMap = new Dictionary<ArgsKey, List<IBuildPart>>();
                typeMap.Add(resultType, argsMap);
            }


            List<IBuildPart> builders = argsMap.FindOrDefault(argsKey);
            if (builders == null)
            {
                builders = new List<IBuildPart>();
                argsMap.Add(argsKey, builders);

                List<IBuildPart> contextParts = _builders.FindOrDefault(context, _empty);
                foreach (IBuildPart part in contextParts)
                {
                    // Unlike Build there is no node slot; the requested result type is handed to
                    // IsValidArgumentTypes instead of null.
                    Type[] argTypes = new Type[args.Length];
                    for (int i = 0; i < args.Length; i++)
                    {
                        argTypes[i] = args[i] == null ? null : args[i].GetType();
                    }

                    if (part.IsValidArgumentTypes(argTypes, resultType))
                    {
                        builders.Add(part);
                    }
                }
            }

            {
                //Start build content
                object arg1, arg2, arg3;
                // Up to three args fill arg1 to arg3 and anything after the third goes into the
                // rest array; unfilled slots are null.
                args = ConvertFactoryArgs(args, out arg1, out arg2, out arg3);

                foreach (IBuildPart b in builders)
                {
                    if (b.CanBuild(arg1, arg2, arg3, args))
                    {
                        return b.Build(arg1, arg2, arg3, args);
                    }
                }
                return null;
            }
        }

        private static readonly object[] _emptyArgs = new object[0];
        /// <summary>
        /// Splits args for Build into two leading values plus the remainder; for (a) arg2 is a,
        /// arg3 is null and the rest is the shared empty array.
        /// </summary>
        private static object[] ConvertContentBuilderArgs(object[] args, out object arg2, out object arg3)
        {
            if (args.Length == 0)
            {
                arg2 = null;
                arg3 = null;
                return _emptyArgs;
            }
            if (args.Length == 1)
            {
                arg2 = args[0];
                arg3 = null;
                return _emptyArgs;
            }
            if (args.Length == 2)
            {
                arg2 = args[0];
                arg3 = args[1];
                return _emptyArgs;
            }
            else
            {
                arg2 = args[0];
                arg3 = args[1];

                object[] result = new object[args.Length - 2];
                // The rest starts after arg3. For args (a,b,c) this gives arg2=a, arg3=b, rest=[c].
                Array.Copy(args, 2, result, 0, args.Length - 2);
                return result;
            }
        }
        /// <summary>
        /// The same split for Create with three leading values; for (a, b) arg1 is a, arg2 is b,
        /// arg3 is null and the rest is empty.
        /// </summary>
        private static object[] ConvertFactoryArgs(object[] args, out object arg1, out object arg2, out object arg3)
        {
            if (args.Length == 0)
            {
                arg1 = null;
                arg2 = null;
                arg3 = null;
                return _emptyArgs;
            }
            if (args.Length == 1)
            {
                arg1 = args[0];
                arg2 = null;
                arg3 = null;
                return _emptyArgs;
            }
            if (args.Length == 2)
            {
                arg1 = args[0];
                arg2 = args[1];
                arg3 = null;
                return _emptyArgs;
            }
            if (args.Length == 3)
            {
                arg1 = args[0];
                arg2 = args[1];
                arg3 = args[2];
                return _emptyArgs;
            }
            else
            {
                arg1 = args[0];
                arg2 = args[1];
                arg3 = args[2];

                object[] result = new object[args.Length - 3];
                // The rest starts after arg3. For (a,b,c,d) this gives rest=[d].
                Array.Copy(args, 3, result, 0, args.Length - 3);
                return result;
            }
        }

        /// <summary>
        /// Cache key made from the runtime types of an argument array, so calls whose arguments
        /// have the same types in the same order share an entry; a null element is stored as a null
        /// type.
        /// </summary>
        private struct ArgsKey : IEquatable<ArgsKey>
        {
            private static readonly int _emptyKeyHash;
            private static readonly int[] _hashCodePool;

            static ArgsKey()
            {
                // Random seeds are drawn once when the type is initialised: one for the key
                // without types and one per position for null elements, so nulls at index 0 and
                // index 1 mix in different values.
                _emptyKeyHash = Guid.NewGuid().GetHashCode();
                _hashCodePool = new int[10];
                for (int i = 0; i < _hashCodePool.Length; i++)
                {
                    _hashCodePool[i] = Guid.NewGuid().GetHashCode();
                }
            }

            /// <summary>
            /// Null for the default key, which hashes and compares like an empty array.
            /// </summary>
            public readonly Type[] _argTypes;

            public ArgsKey(object[] args)
            {
                if (args == null)
                {
                    _argTypes = null;
                    return;
                }
                
                _argTypes = new Type[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    _argTypes[i] = args[i] == null ? null : args[i].GetType();
                }
            }

            public override int GetHashCode()
            {
                if (_argTypes == null) return _emptyKeyHash;

                // Starts from the empty-key seed and XORs in each position's type hash, or that
                // position's pool value for a null; with no types the result is just the seed,
                // matching the null case.
                int result = _emptyKeyHash;
                for (int i = 0; i < _argTypes.Length; i++)
                {
                    result ^= _argTypes[i] == null ? _hashCodePool[i] : _argTypes[i].GetHashCode();
                }
                return result;
            }

            /// <summary>
            /// Equal when both arrays have the same length and equal types at each position; a null
            /// array counts as length zero.
            /// </summary>
            public bool Equals(ArgsKey other)
            {
                Type[] otherArray = other._argTypes;

                if (_argTypes == null && otherArray == null) return true;
                if (_argTypes == null) return otherArray.Length == 0;
                if (otherArray == null) return _argTypes.Length == 0;
                if (_argTypes.Length != otherArray.Length) return false;

                for (int i = 0; i < _argTypes.Length; i++)
                {
                    if (_argTypes[i] != otherArray[i]) return false;
                }
                return true;
            }

            public override bool Equals(object obj)
            {
                return obj is ArgsKey && Equals((ArgsKey)obj);
            }
        }

        private static readonly ArgsKey _emptyArgsKey = new ArgsKey();
        /// <summary>
        /// Node key for a null node; a private object, so no Type key can equal it.
        /// </summary>
        private static readonly object _nullNodeKey = new object();
        private static readonly List<IBuildPart> _empty = new List<IBuildPart>();

        /// <summary>
        /// Lists the context's parts in dependency order, yielding the wrapped Instance for parts
        /// that implement IWrapper and the part itself otherwise; an unknown context yields
        /// nothing.
        /// </summary>
        public IEnumerable<object> GetOrderedBuilders(string context)
        {
            List<IBuildPart> builders = _builders.FindOrDefault(context, _empty);
            foreach (var builder in builders)
            {
                if (builder is IWrapper)
                {
                    yield return (builder as IWrapper).Instance;
                }
                else
                {
                    yield return builder;
                }
            }
        }

        private void SolveDependencyAndReorder(List<IBuildPart> builders)
        {
            // The parts are copied out before Clear, and the same list object is refilled so the
            // reference held in _builders stays valid.
            IBuildPart[] original = builders.ToArray();
            builders.Clear();
            builders.AddRange(original.SolveDependencies());
        }
    }
}

/*
 * Adapts an IContentBuilder with three arguments to BaseBuildPart. Object arguments are cast to
 * ARG1 to ARG3 before being forwarded, and the extra args array is ignored.
 */
using System;

namespace SolmeTix.Utils
{
    internal class ContentBuilderPart<ARG1, ARG2, ARG3> : BaseBuildPart
    {
        public ContentBuilderPart(IContentBuilder<ARG1, ARG2, ARG3> instance)
            : base(instance)
        {
        }

        public override Boolean CanBuild(Object arg1, Object arg2, Object arg3, Object[] args)
        {
            return Instance.CanBuild((ARG1)arg1, (ARG2)arg2, (ARG3)arg3);
        }

        /// <summary>
        /// Content builders produce no value, so null is always returned. An argument of the wrong
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        public override Object Build(Object arg1, Object arg2, Object arg3, Object[] args)
        {
            Instance.Build((ARG1)arg1, (ARG2)arg2, (ARG3)arg3);
            return null;
        }

        protected new IContentBuilder<ARG1, ARG2, ARG3> Instance
        {
            get { return (IContentBuilder<ARG1, ARG2, ARG3>)base.Instance; }
        }

        public override string Context
        {
            get { return Instance.Context; }
        }

        /// <summary>
        /// Static, so each closed generic type shares a single array. Every ArgumentTypes call
        /// hands out this same instance.
        /// </summary>
        private static readonly Type[] _argTypes = new[]{ typeof(ARG1), typeof(ARG2), typeof(ARG3)};

        protected override Type[] ArgumentTypes
        {
            get { return _argTypes; }
        }

        /// <summary>
        /// A null result type means this part matches only requests whose result type is also null,
        /// according to IsValidArgumentTypes.
        /// </summary>
        protected override Type ResultType
        {
            get { return null; }
        }
    }
}

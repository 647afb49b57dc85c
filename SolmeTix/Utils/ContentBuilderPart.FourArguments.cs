/*
 * Adapts a four-argument IContentBuilder to BaseBuildPart's untyped calls: the first three
 * arguments arrive separately and the fourth as args[0], each cast to its type parameter before
 * being passed to the wrapped builder.
 */
using System;

namespace SolmeTix.Utils
{
    internal class ContentBuilderPart<ARG1, ARG2, ARG3, ARG4> : BaseBuildPart
    {
        public ContentBuilderPart(IContentBuilder<ARG1, ARG2, ARG3, ARG4> instance)
            : base(instance)
        {
        }

        /// <summary>
        /// Reads the base instance back as the typed builder given to the constructor.
        /// </summary>
        protected IContentBuilder<ARG1, ARG2, ARG3, ARG4> Instance
        {
            get
            {
                return (IContentBuilder<ARG1, ARG2, ARG3, ARG4>)base.Instance;
            }
        }

        /// <summary>
        /// Static per closed generic type, so every part with the same type arguments shares one
        /// array.
        /// </summary>
        private static readonly Type[] _argTypes =
            new Type[]
            {
                typeof(ARG1),
                typeof(ARG2),
                typeof(ARG3),
                typeof(ARG4)
            };

        public override bool CanBuild(object arg1, object arg2, object arg3, object[] args)
        {
            return Instance.CanBuild((ARG1)arg1, (ARG2)arg2, (ARG3)arg3, (ARG4)args[0]);
        }

        /// <summary>
        /// Content builders produce nothing, so Build returns null and ResultType is null.
        /// </summary>
        public override object Build(object arg1, object arg2, object arg3, object[] args)
        {
            Instance.Build((ARG1)arg1, (ARG2)arg2, (ARG3)arg3, (ARG4)args[0]);
            return null;
        }

        public override string Context
        {
            get { return Instance.Context; }
        }

        protected override Type[] ArgumentTypes
        {
            get { return _argTypes; }
        }

        protected override Type ResultType
        {
            get { return null; }
        }
    }
}

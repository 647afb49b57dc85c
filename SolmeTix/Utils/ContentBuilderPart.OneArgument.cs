/*
 * Adapts a one-argument IContentBuilder to the untyped call shape of BaseBuildPart. Only arg1 is
 * used, cast to ARG, and the other arguments are ignored. Build returns null and ResultType is
 * null because the builder produces no value.
 */
using System;

namespace SolmeTix.Utils
{
    internal class ContentBuilderPart<ARG> : BaseBuildPart
    {
        #region Instance

        protected IContentBuilder<ARG> Instance
        {
            get { return (IContentBuilder<ARG>) base.Instance; }
        }

        #endregion

        #region .ctor

        public ContentBuilderPart(IContentBuilder<ARG> instance) : base(instance)
        {
        }

        #endregion

        #region Builder

        public override bool CanBuild(object arg1, object arg2, object arg3, object[] args)
        {
            return Instance.CanBuild((ARG) arg1);
        }

        public override object Build(object arg1, object arg2, object arg3, object[] args)
        {
            Instance.Build((ARG) arg1);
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

        #endregion

        #region Fields

        /// <summary>
        /// The array is static per closed generic type, so every part with the same ARG shares one
        /// array.
        /// </summary>
        private static readonly Type[] _argTypes = new[] {typeof (ARG)};

        #endregion
    }
}

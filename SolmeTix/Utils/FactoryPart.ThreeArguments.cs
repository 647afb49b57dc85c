/*
 * Adapts a three-argument IFactory to the untyped call shape of BaseBuildPart. arg1 to arg3 are
 * cast to ARG1 to ARG3, and the extra args array is ignored. Unlike the content-builder part,
 * Build returns the factory's result and ResultType reports RESULT.
 */
using System;

namespace SolmeTix.Utils
{
    internal class FactoryPart<ARG1, ARG2, ARG3, RESULT> : BaseBuildPart
    {
        #region Instance

        protected IFactory<ARG1, ARG2, ARG3, RESULT> Instance
        {
            get { return (IFactory<ARG1, ARG2, ARG3, RESULT>) base.Instance; }
        }

        #endregion

        #region .ctor

        public FactoryPart(IFactory<ARG1, ARG2, ARG3, RESULT> instance) : base(instance)
        {
        }

        #endregion

        #region Builder

        public override bool CanBuild(object arg1, object arg2, object arg3, object[] args)
        {
            // A cast to a mismatched type throws InvalidCastException here instead of returning
            // false.
            return Instance.CanBuild((ARG1) arg1, (ARG2) arg2, (ARG3) arg3);
        }

        public override object Build(object arg1, object arg2, object arg3, object[] args)
        {
            return Instance.Build((ARG1) arg1, (ARG2) arg2, (ARG3) arg3);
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
            get { return typeof (RESULT); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Built once per closed generic type and returned by ArgumentTypes in argument order.
        /// </summary>
        private static readonly Type[] _argTypes = new[] {typeof (ARG1), typeof (ARG2), typeof (ARG3)};

        #endregion
    }
}

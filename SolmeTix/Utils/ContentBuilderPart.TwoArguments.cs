/*
 * Adapts a two-argument content builder to the build-part interface. The first two object
 * arguments are cast to ARG1 and ARG2, and the third argument and the array are ignored. Build
 * returns null, matching the null ResultType.
 */
using System;

namespace SolmeTix.Utils
{
  internal class ContentBuilderPart<ARG1, ARG2> : BaseBuildPart
  {
    private static readonly Type[] _argTypes = new[] { typeof(ARG1), typeof(ARG2) };

    protected IContentBuilder<ARG1, ARG2> Instance
    {
      get { return (IContentBuilder<ARG1, ARG2>)base.Instance; }
    }

    public ContentBuilderPart(IContentBuilder<ARG1, ARG2> instance)
      : base(instance) { }

    #region BaseBuildPart Members

    /// <summary>
    /// An argument of the wrong type throws InvalidCastException from the cast.
    /// </summary>
    public override bool CanBuild(object arg1, object arg2, object arg3, object[] args)
    {
      return Instance.CanBuild((ARG1)arg1, (ARG2)arg2);
    }

    public override object Build(object arg1, object arg2, object arg3, object[] args)
    {
      Instance.Build((ARG1)arg1, (ARG2)arg2);
      return null;
    }

    #region Overrides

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

    #endregion
  }
}

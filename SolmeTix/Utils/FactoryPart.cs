/*
 * Adapts a parameterless factory to the build-part interface. Every passed argument is ignored,
 * and ArgumentTypes is one empty array shared by each closed FactoryPart<RESULT>. ResultType
 * reports RESULT, the type of the object Build returns.
 */
using System;

namespace SolmeTix.Utils
{
  internal class FactoryPart<RESULT> : BaseBuildPart
  {
    private static readonly Type[] _argTypes = new Type[0];

    protected IFactory<RESULT> Instance
    {
      get { return (IFactory<RESULT>)base.Instance; }
    }

    public FactoryPart(IFactory<RESULT> instance)
      : base(instance) { }

    #region BaseBuildPart Members

    public override bool CanBuild(object arg1, object arg2, object arg3, object[] args)
    {
      return Instance.CanBuild();
    }

    public override object Build(object arg1, object arg2, object arg3, object[] args)
    {
      return Instance.Build();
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
      get { return typeof(RESULT); }
    }

    #endregion

    #endregion
  }
}

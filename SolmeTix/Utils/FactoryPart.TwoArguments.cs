/*
 * Adapts a two-argument factory to BaseBuildPart by casting arg1 and arg2 to ARG1 and ARG2 and
 * forwarding them, while exposing the factory's context, both argument types in order, and RESULT.
 */
using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Utils
{
  internal class FactoryPart<ARG1, ARG2, RESULT> : BaseBuildPart
  {
    /// <summary>
    /// Built once for each closed generic type, and its order must match the casts of arg1 and arg2
    /// below.
    /// </summary>
    private static readonly System.Type[] _argTypes = new[] { typeof(ARG1), typeof(ARG2) };

    protected IFactory<ARG1, ARG2, RESULT> Instance
    {
      get { return (IFactory<ARG1, ARG2, RESULT>) base.Instance; }
    }

    public FactoryPart(
      IFactory<ARG1, ARG2, RESULT> instance )
      : base( instance )
    {
    }

    public override bool CanBuild( object arg1, object arg2, object arg3, object[] args )
    {
      return Instance.CanBuild( (ARG1)arg1, (ARG2)arg2 );
    }

    public override object Build( object arg1, object arg2, object arg3, object[] args )
    {
      return Instance.Build( (ARG1)arg1, (ARG2)arg2 );
    }

    public override string Context
    {
      get { return Instance.Context; }
    }

    protected override System.Type[] ArgumentTypes
    {
      get { return _argTypes; }
    }

    protected override System.Type ResultType
    {
      get { return typeof(RESULT); }
    }
  }
}

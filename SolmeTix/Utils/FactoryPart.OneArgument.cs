/*
 * Adapts a one-argument factory to the BaseBuildPart contract: CanBuild and Build forward only the
 * first argument, cast to ARG, and the part reports the factory's context, its single argument
 * type and RESULT.
 */
using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Utils
{
  internal class FactoryPart<ARG, RESULT> : BaseBuildPart
  {
    private static readonly System.Type[] _argTypes = new[] { typeof(ARG) };

    protected IFactory<ARG, RESULT> Instance
    {
      get { return (IFactory<ARG, RESULT>) base.Instance; }
    }

    public FactoryPart( IFactory<ARG, RESULT> instance )
      : base( instance )
    {
    }

    public override bool CanBuild( object arg1, object arg2, object arg3, object[] args )
    {
      // arg2, arg3 and args are ignored, and the cast throws when arg1 is not an ARG.
      return Instance.CanBuild( (ARG)arg1 );
    }

    public override object Build( object arg1, object arg2, object arg3, object[] args )
    {
      return Instance.Build( (ARG)arg1 );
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

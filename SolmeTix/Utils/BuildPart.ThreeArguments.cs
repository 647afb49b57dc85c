namespace SolmeTix.Utils
{
  /// <summary>
  /// Represents a build part which is only specified for a particular item type and build part types.
  /// </summary>
  public abstract class BuildPart<ITEM, ARG1, ARG2, ARG3> : IBuildPartOld
  {
    /// <summary>
    /// Returns if the build part can build over item.
    /// </summary>
    protected abstract bool CanBuild( ITEM item, ARG1 arg1, ARG2 arg2, ARG3 arg3 );

    /// <summary>
    /// Performs build operation over item.
    /// </summary>
    protected abstract void Build( ITEM item, ARG1 arg1, ARG2 arg2, ARG3 arg3 );

    /// <summary>
    /// Override this property to increase priority of the parts.
    /// </summary>
    /// <value>Pars are invoked in priority order.</value>
    public virtual int Priority
    {
      get { return 0; }
    }

    /// <summary>
    /// Same checks as the two-argument part, but exactly three arguments are required. Any mismatch
    /// gives false instead of throwing, and null arguments reach CanBuild as null when the argument type
    /// admits null; otherwise they give false.
    /// </summary>
    bool IBuildPartOld.CanBuild( object obj, params object[] args )
    {
      if (args.Length != 3)
      {
        return false;
      }

      if (obj == null)
      {
        return false;
      }

      if (!(obj is ITEM))
      {
        return false;
      }

      if ( ((args[0] == null) ? (default(ARG1) != null) : !(args[0] is ARG1)) 
        || ((args[1] == null) ? (default(ARG2) != null) : !(args[1] is ARG2))
        || ((args[2] == null) ? (default(ARG3) != null) : !(args[2] is ARG3)) )
      {
        return false;
      }

      return CanBuild( (ITEM)obj, (ARG1)args[0], (ARG2)args[1], (ARG3)args[2] );
    }

    /// <summary>
    /// Makes no checks, so call CanBuild first or the casts may throw. The same item is returned
    /// because Build changes it in place.
    /// </summary>
    object IBuildPartOld.Build( object obj, params object[] args )
    {
      Build( (ITEM)obj, (ARG1)args[0], (ARG2)args[1], (ARG3)args[2] );
      return obj;
    }
  }
}

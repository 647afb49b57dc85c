namespace SolmeTix.Utils
{
  /// <summary>
  /// Represents a build part which is only specified for a particular item type and build part types.
  /// </summary>
  public abstract class BuildPart<ITEM, ARG1, ARG2> : IBuildPartOld
  {
    /// <summary>
    /// Returns if the build part can build over item.
    /// </summary>
    protected abstract bool CanBuild( ITEM item, ARG1 arg1, ARG2 arg2 );

    /// <summary>
    /// Performs build operation over item.
    /// </summary>
    protected abstract void Build( ITEM item, ARG1 arg1, ARG2 arg2 );

    /// <summary>
    /// Override this property to increase priority of the parts.
    /// </summary>
    /// <value>Pars are invoked in priority order.</value>
    public virtual int Priority
    {
      get { return 0; }
    }

    /// <summary>
    /// Any mismatch gives false instead of throwing: wrong argument count, null or wrongly typed
    /// item, or a non-null argument of the wrong type. Null arguments pass and reach CanBuild as
    /// null when the argument type admits null; otherwise they give false.
    /// </summary>
    bool IBuildPartOld.CanBuild( object obj, params object[] args )
    {
      if (args.Length != 2)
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
        || ((args[1] == null) ? (default(ARG2) != null) : !(args[1] is ARG2)) )
      {
        return false;
      }

      return CanBuild( (ITEM)obj, (ARG1)args[0], (ARG2)args[1] );
    }

    /// <summary>
    /// Makes no checks, so call CanBuild first or the casts may throw. The same item is returned
    /// because Build works on it in place.
    /// </summary>
    object IBuildPartOld.Build( object obj, params object[] args )
    {
      Build( (ITEM)obj, (ARG1)args[0], (ARG2)args[1] );
      return obj;
    }
  }
}

namespace SolmeTix.Utils
{
  /// <summary>
  /// Represents a build part which is only specified for a particular item type, without arguments.
  /// </summary>
  public abstract class BuildPart<ITEM> : IBuildPartOld
  {
    /// <summary>
    /// Returns if the build part can build over item.
    /// </summary>
    protected abstract bool CanBuild( ITEM item );

    /// <summary>
    /// Performs build operation over item.
    /// </summary>
    protected abstract void Build( ITEM item );

    /// <summary>
    /// Override this property to increase priority of the parts.
    /// </summary>
    public virtual int Priority
    {
      get { return 0; }
    }

    bool IBuildPartOld.CanBuild( object obj, params object[] args )
    {
      if (args.Length != 0)
      {
        return false;
      }

      if (!(obj is ITEM))
      {
        return false;
      }

      return CanBuild( (ITEM)obj );
    }

    object IBuildPartOld.Build( object obj, params object[] args )
    {
      Build( (ITEM)obj );
      return obj;
    }
  }
}

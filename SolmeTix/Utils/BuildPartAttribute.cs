using System.ComponentModel.Composition;

namespace SolmeTix.Utils
{
  /// <summary>
  /// Declares build part.
  /// </summary>
  public class BuildPartAttribute : InheritedExportAttribute
  {
    /// <summary>
    /// Contract name shared by all build parts. Because the export is inherited and typed as
    /// object, subclasses of a marked type are exported under this name.
    /// </summary>
    public static readonly string Context = "BuildPart";

    /// <summary>
    /// Constructs the <see cref="BuildPartAttribute"/>.
    /// </summary>
    public BuildPartAttribute()
      : base( Context, typeof(object) )
    {
    }
  }
}

using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
    /// <summary>
    /// InheritedExport makes every tuner discoverable by MEF.
    /// </summary>
    [InheritedExport]
    public interface IActionTuner : IBuildPartOld
    {
    }
}

/*
 * MEF-exported hook through which an implementer registers its action tuners on an
 * IActionManagerConfiguration.
 */
using System.ComponentModel.Composition;

namespace SolmeTix.Actions
{
    [InheritedExport]
    public interface IActionTunersRegistrator
    {
        void RegisterTuners(IActionManagerConfiguration config);
    }
}

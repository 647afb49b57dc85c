/*
 * Gathers every IActionTuner exported through MEF by ImportMany and, when RegisterTuners is
 * called, registers each with the given configuration in the order the imported sequence yields
 * them.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace SolmeTix.Actions
{
    internal class ExportedTunersRegistrator : IActionTunersRegistrator
    {
        private readonly IEnumerable<IActionTuner> _tuners;

        [ImportingConstructor]
        public ExportedTunersRegistrator([ImportMany] IEnumerable<IActionTuner> tuners)
        {
            _tuners = tuners;
        }

        public void RegisterTuners(IActionManagerConfiguration config)
        {
            foreach (var tuner in _tuners)
                config.RegisterActionTuner(tuner);
        }
    }
}

/*
 * Registers action tuners by type or as instances, then builds an IActionManager from the
 * configuration.
 */
using System;

namespace SolmeTix.Actions
{
    public interface IActionManagerConfiguration
    {
        void RegisterActionTuner(Type tunerType);
        void RegisterActionTuner(IActionTuner actionTuner);
        IActionManager BuildActionManager();
    }
}

/*
 * Internal module lifecycle states, from not started through initialized.
 */
namespace SolmeTix.Modularity
{
    enum ModuleState
    {
        NotStarted,
        ReadyForInitialization,
        Initializing,
        Initialized
    }
}

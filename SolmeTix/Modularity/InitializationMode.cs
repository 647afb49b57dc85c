/*
 * Internal choice between initializing a module when it is available or on demand.
 */
namespace SolmeTix.Modularity
{
    enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }
}

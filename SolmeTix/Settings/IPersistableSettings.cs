/*
 * Settings tied to a named data store.
 */
namespace SolmeTix.Settings
{
    public interface IPersistableSettings : ISettings
    {
        string DataStoreName { get; }
    }
}

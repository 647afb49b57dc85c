/*
 * Selects whether keys are generated automatically or set manually.
 */
namespace SolmeTix.Entities.Mappings
{
    public enum KeyGenerationMode
    {
        Auto,
        Manual
    }
}

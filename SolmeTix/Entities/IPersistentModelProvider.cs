/*
 * Factory contract that builds an IPersistentModel.
 */
namespace SolmeTix.Entities
{
    public interface IPersistentModelProvider
    {
        IPersistentModel BuildPersistentModel();
    }
}

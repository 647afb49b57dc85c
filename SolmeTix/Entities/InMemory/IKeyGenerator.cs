/*
 * Internal key source for in-memory entities that recognises default keys and makes new ones.
 */
namespace SolmeTix.Entities.InMemory
{
    interface IKeyGenerator
    {
        bool IsDefaultKey(object key);
        object GenerateNewKey();
    }
}

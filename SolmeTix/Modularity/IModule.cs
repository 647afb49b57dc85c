/*
 * Module contract with a single Initialize entry point.
 */
namespace SolmeTix.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}

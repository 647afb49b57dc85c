/*
 * Empty generic base; its protected constructor lets only derived types create instances.
 */
namespace SolmeTix.Aspects
{
    public abstract class SimpleAspect<T>
    {
        protected SimpleAspect()
        {
        }
    }
}

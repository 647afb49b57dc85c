
/*
 * Base for aspects, storing the owner given to the constructor. Subclasses can read it, and it
 * cannot be reassigned after construction.
 */
using SolmeTix.Proxy.Generators;


namespace SolmeTix.Aspects
{
    public abstract class Aspect<T>
    {
        public Aspect(T owner)
        {
            Owner = owner;
        }
        protected T Owner { get; private set; }
    }
}

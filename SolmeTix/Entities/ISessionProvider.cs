/*
 * Single-method source of new ISession instances.
 */
namespace SolmeTix.Entities
{
    public interface ISessionProvider
    {
        ISession OpenSession();
    }
}

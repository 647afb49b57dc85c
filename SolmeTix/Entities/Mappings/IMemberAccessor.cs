/*
 * Untyped get and set of one member on an entity object.
 */
namespace SolmeTix.Entities.Mappings
{
    public interface IMemberAccessor
    {
        object GetValue(object entity);
        void SetValue(object entity, object value);
    }
}

/*
 * Declares Add and Remove, each taking an entity and a value as plain objects.
 */
namespace SolmeTix.Actions.Associations
{
    public interface IAssociationEndSyncronizer
    {
        void Add(
            object entity,
            object value);
        
        void Remove(
            object entity,
            object value);
    }
}

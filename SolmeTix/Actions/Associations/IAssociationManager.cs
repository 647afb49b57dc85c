/*
 * Classifies a reflected property as a collection or reference association end, returns its
 * associated property, and gets a syncronizer for it given an IActionManager.
 */
using System.Reflection;

namespace SolmeTix.Actions.Associations
{
    public interface IAssociationManager
    {
        bool IsCollectionAssociationEnd(PropertyInfo property);
        bool IsReferenceAssociationEnd(PropertyInfo property);

        PropertyInfo GetAssociatedProperty(PropertyInfo property);

        IAssociationEndSyncronizer GetAssociatedSyncronizer(PropertyInfo property, IActionManager actionManager);
    }
}

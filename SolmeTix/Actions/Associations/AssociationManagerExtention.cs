/*
 * Extension that returns the first AssociationAttribute that GetCustomAttributes yields for the
 * property, but only when the manager can resolve an associated property for it; otherwise it
 * returns null.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace SolmeTix.Actions.Associations
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class AssociationManagerExtention
    {
        public static AssociationAttribute GetAssociationAttribute(
            this IAssociationManager manager, PropertyInfo property)
        {
            var associatedProperty = manager.GetAssociatedProperty(property);
                
            if (associatedProperty == null)
                return null;

            var attributes = property.GetCustomAttributes<AssociationAttribute>(false);

            if (attributes.Length == 0)
                return null;

            return attributes[0];
        }
    }
}

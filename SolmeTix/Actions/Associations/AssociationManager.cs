/*
 * Answers reflection questions about two-way associations between properties marked with
 * AssociationAttribute, and builds the synchronizer that keeps the opposite end in step.
 * GetAssociationProperty first resolves where a property's association is declared: on the
 * property itself or on an abstract base declaration. GetAssociatedProperty then searches the
 * other end's type, which is the collection item type or the reference type, for the one property
 * with the same association name. An end is treated as a collection or as a single reference
 * depending on whether its type implements IEnumerable<>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Associations
{
    /// <summary>
    /// Exported through MEF as the IAssociationManager implementation.
    /// </summary>
    [Export(typeof(IAssociationManager))]
    public class AssociationManager : IAssociationManager
    {
        public bool IsCollectionAssociationEnd(PropertyInfo property)
        {
            if (!IsTwoWayAssociationEnd(property))
                return false;
            // String implements IEnumerable<char>, so without this check a string property would
            // count as a collection end.
            if (property.PropertyType == typeof(string))
                return false;

            Type itemType = property.PropertyType.GetGenericArgument(typeof(IEnumerable<>));
            if (itemType != null)
                return true;

            return false;
        }

        public bool IsReferenceAssociationEnd(PropertyInfo property)
        {
            if (!IsTwoWayAssociationEnd(property))
                return false;

            Type itemType = property.PropertyType.GetGenericArgument(typeof(IEnumerable<>));
            if (itemType == null)
                return true;

            return false;
        }

        private bool IsTwoWayAssociationEnd(PropertyInfo property)
        {
            Guard.Null(() => property);

            var associationProperty = GetAssociationProperty(property);
            if (associationProperty == null)
                return false;
            // Resolving the opposite end here means this check throws when no property, or more
            // than one, on the other side carries the same association name.
            var associatedProperty = GetAssociatedProperty(associationProperty);

            // An end counts as two-way when its association is declared on the property itself or
            // on a property whose getter is abstract, such as an abstract base declaration that an
            // override relies on.
            return associationProperty == property || associationProperty.GetGetMethod(true).IsAbstract;
        }

        private PropertyInfo GetAssociatedProperty(PropertyInfo property)
        {
            Guard.Null(() => property);

            // try get ienumerable
            Type itemType = property.PropertyType.GetGenericArgument(typeof(IEnumerable<>));

            // Example: a Lines property of type IEnumerable<Line> is matched against Line's
            // properties, while a Customer property is matched against Customer's.
            if (itemType != null)
                return GetAssociatedPropertyFromCollection(property, itemType);
            else
                return GetAssociatedPropertyFromReference(property);
        }

        /// <summary>
        /// Scans every instance property of the opposite type, public or not, and requires exactly
        /// one that is typed as the source's declaring type (or an IEnumerable&lt;&gt; of it) and
        /// has an AssociationAttribute with the same name. Finding none or several throws. The type
        /// comparison is exact, so a property typed as a base or derived class of the declaring
        /// type does not match.
        /// </summary>
        private PropertyInfo FindAssociatedProperty(Type type, PropertyInfo associationSourceProperty, string associationName)
        {
            Type sourceType = associationSourceProperty.DeclaringType;
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

            PropertyInfo result = null;
            foreach (var property in properties)
            {
                // enumerate only properties (exclude associationSourceProperty - avoiding self association mapping)
                if (property == associationSourceProperty)
                    continue;
                // exclude non-matching property ( they type isn't same as source type)
                if (property.PropertyType != sourceType && property.PropertyType.GetGenericArgument(typeof(IEnumerable<>)) != sourceType)
                    continue;

                AssociationAttribute attribute = GetAssociationAttribute(property);

                if (attribute != null && attribute.AssociationName == associationName)
                {
                    if (result != null)
                        throw new Exception("Dublicate association '{0}' exception. Inspected type is '{1}'".FormatWith(associationName, type));

                    result = property;
                }
            }

            if (result == null)
                throw new Exception("Association '{0}' not found. Inspected type is '{1}'".FormatWith(associationName, type));

            return result;
        }

        private PropertyInfo GetAssociationProperty(PropertyInfo property)
        {
            // Collects AssociationAttribute declarations from the property and from abstract base
            // declarations; finding none means the property takes part in no association.
            var myProperties = property.ExtractAttributes<AssociationAttribute>(AttributeImplementation.SelfAttributes | AttributeImplementation.BaseAbstract);
            if (myProperties.Count() == 0)
                return null;

            var foundedProperty = myProperties.ElementAt(0);

            // checks the redeclaration of properties
            // it takes the first occurance of attribute from up class
            if (myProperties.Count() > 1)
            {
                // With several declarations, the walk starts at the property itself and climbs
                // base types by property name until one level declares exactly one attribute;
                // running out of base properties first throws.
                PropertyInfo currentProperty = property;
                // stops if parent property owner is null
                while (currentProperty != null)
                {
                    myProperties = currentProperty.ExtractAttributes<AssociationAttribute>(AttributeImplementation.SelfAttributes);
                    if (myProperties.Count() == 1)
                    {
                        foundedProperty = myProperties.ElementAt(0);
                        break;
                    }
                    else
                    {
                        currentProperty = currentProperty
                            .DeclaringType
                            .BaseType
                            .GetProperty(property.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    }
                }
                if (currentProperty == null)
                    throw new InvalidOperationException();
            }

            // The PropertyInfo half of the chosen pair is returned, not the attribute.
            return foundedProperty.Item2;
        }

        private AssociationAttribute GetAssociationAttribute(PropertyInfo property)
        {
            var attributes = property.GetCustomAttributes<AssociationAttribute>(false);
            if (attributes.Length == 0)
                return null;
            return attributes[0];
        }

        private PropertyInfo GetAssociatedPropertyFromCollection(PropertyInfo property, Type collectionItemType)
        {
            AssociationAttribute attribute = GetAssociationAttribute(property);

            return FindAssociatedProperty(collectionItemType, property, attribute.AssociationName);
        }

        private PropertyInfo GetAssociatedPropertyFromReference(PropertyInfo property)
        {
            AssociationAttribute attribute = GetAssociationAttribute(property);

            return FindAssociatedProperty(property.PropertyType, property, attribute.AssociationName);
        }

        /// <summary>
        /// Returns null for ends that are not two-way. Otherwise it builds the synchronizer for the
        /// opposite end: the single-object kind when that end is a reference end, and the
        /// collection kind in every other case. Example: for Order.Lines paired with Line.Order,
        /// the result is a single-object synchronizer over Line.Order.
        /// </summary>
        public IAssociationEndSyncronizer GetAssociatedSyncronizer(PropertyInfo property, IActionManager actionManager)
        {
            if (!IsTwoWayAssociationEnd(property))
                return null;

            var associationProperty = GetAssociationProperty(property);

            var associatedProperty = GetAssociatedProperty(associationProperty);

            if (IsReferenceAssociationEnd(associatedProperty))
                return new SingleObjectAssociationEndSyncronizer(associatedProperty, actionManager);
            else
                return new CollectionAssociationEndSyncronizer(associatedProperty, actionManager);
        }

        /// <summary>
        /// Unlike the public checks, this does not require a two-way end: any property with an
        /// association declaration gets its partner, and one without gets null.
        /// </summary>
        PropertyInfo IAssociationManager.GetAssociatedProperty(PropertyInfo property)
        {
            var associationProperty = GetAssociationProperty(property);
            if (associationProperty == null)
                return null;

            return GetAssociatedProperty(associationProperty);
        }
    }
}

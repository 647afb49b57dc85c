/*
 * Base for action providers on collection properties. Beyond the base checks, an extra action is
 * only expected when the object type (args[0]) has an instance property of this name whose
 * IEnumerable<> element type the item type (args[1]) passes Is against.
 */
using SolmeTix.Utils;
using System.Linq;
using System.Reflection;
using System;

namespace SolmeTix.Actions
{
    abstract class ChangeCollectionActionProvider<ENTITY, ITEM> : PropertyActionProvider<ENTITY, ITEM>
    {
        public ChangeCollectionActionProvider(PropertyInfo property) : base(property) {}

        protected override bool IsExpectedExtraAction(Type[] args)
        {
            if ( ! base.IsExpectedExtraAction(args))
                return false;
            // Any one of several same-named properties, such as redeclarations, is enough.
            return IsValidCollectionPropertyName(property.Name, args[1], args[0]);
        }

        private static bool IsValidCollectionPropertyName(string propertyName, Type itemType, Type objectType)
        {
            var properties = objectType.GetInstanceProperties(propertyName);
            return properties.Any(
                x => itemType.Is(x.PropertyType.GetGenericArgument(typeof(System.Collections.Generic.IEnumerable<>))));
        }
    }
}

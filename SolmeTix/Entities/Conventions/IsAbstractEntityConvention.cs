/*
 * Flags an entity as abstract when its type has open generic parameters, or when it is an abstract
 * class that lacks EntityAttribute or carries AbstractAttribute. A null entity type leaves the
 * flag unchanged.
 */
using System;
using System.Reflection;
using SolmeTix.Entities.Mappings;
using SolmeTix.Proxy;
namespace SolmeTix.Entities.Conventions
{
	internal class IsAbstractEntityConvention : MappingConvention<InheritanceEntityParam>
	{
		public override void Apply(InheritanceEntityParam ext)
		{
            var ownerEntityType = ext.Owner.EntityType;
            if (ownerEntityType == null)
                return;
            ext.IsAbstract = ownerEntityType.ContainsGenericParameters
                    || (ownerEntityType.IsAbstract && (ownerEntityType.GetCustomAttribute<EntityAttribute>(false) == null || ownerEntityType.GetCustomAttribute<AbstractAttribute>(false) != null));
		}
	}
}

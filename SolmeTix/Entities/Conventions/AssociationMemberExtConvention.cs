/*
 * Fills in a property member's association details. For a reference or collection association end,
 * it stores the matching member from the other entity's mapping and the association name. It then
 * decides whether a collection member is the second end.
 */
using SolmeTix.Actions.Associations;
using SolmeTix.Entities.Mappings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SolmeTix.Entities.Conventions
{
	internal class AssociationMemberExtConvention : MappingConvention<AssociationMemberParam>
	{
		public override void Apply(AssociationMemberParam ext)
		{
			var member = ext.Owner;
			if (member.Member == null || !(member.Member is PropertyInfo))
				return;

			var property = member.Member as PropertyInfo;
			if (property == null)
				return;

			var manager = Type<IAssociationManager>.GetInstance();
			if (manager.IsReferenceAssociationEnd(property) || manager.IsCollectionAssociationEnd(property))
			{
				var associatedProperty = manager.GetAssociatedProperty(property);
				var entityType = property.PropertyType;
				// For a collection end, the element type of IEnumerable<> names the other entity.
				if (entityType.Is(typeof(IEnumerable<>)))
					entityType = property.PropertyType.GetGenericArgument(typeof(IEnumerable<>));

				var entityMapping = member.Entity.DataStore.GetEntities(entityType).FirstOrDefault();
				if(entityMapping == null)
					return;

				var otherMapping = entityMapping.GetMember(associatedProperty.Name);
				if (otherMapping == null)
					return;

				ext.AssociatedMember = otherMapping;
				ext.AssociationName = manager.GetAssociationAttribute(property).AssociationName;
			}
			
			if(ext.AssociatedMember == null || !member.GetParameter<CollectionMemberParam>().IsCollection)
				return;

			if (!ext.AssociatedMember.GetParameter<CollectionMemberParam>().IsCollection)
				ext.IsSecondEnd = true;
			else
			{
				// Both sides are collections, so ordinal order of entity name plus member name
				// decides. OrderLines against LineOrders gives 'O' > 'L', so this side is the
				// second end, and the reverse comparison on the other side gives false.
				var firstEntityName = string.Format("{0}{1}", member.Entity.EntityName, member.MemberName);
				var secondEntityName = string.Format("{0}{1}", ext.AssociatedMember.Entity.EntityName, ext.AssociatedMember.MemberName);
				ext.IsSecondEnd = string.CompareOrdinal(firstEntityName, secondEntityName) > 0;
			}
		}
	}
}

/*
 * Mapping convention that marks a member as a dictionary when its storage type is a constructed
 * IDictionary<,>. It also records which entity names the data store maps the key and value types
 * to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities.Conventions
{
	internal class DictionaryMemberExtConvention: MappingConvention<DictionaryMemberParam>
	{
		public override void Apply(DictionaryMemberParam ext)
		{
			MemberMapping member = ext.Owner;
			Type dictionaryType = member.StorageType;
			if (!dictionaryType.IsGenericType)
			{
				return;
			}

			var definition = dictionaryType.GetGenericTypeDefinition();
			// Only the IDictionary<,> definition itself passes this check; a concrete type such as
			// Dictionary<,> returns here.
			if (definition != typeof(IDictionary<,>))
			{
				return;
			}

			ext.IsDictionary = true;

			Type[] types = dictionaryType.GetGenericArguments(typeof(IDictionary<,>));

			var dataStore = member.Entity.DataStore;
			if (!dataStore.GetEntities(types[0]).IsEmpty())
			{
				// When several entities map to the key type, the first one is taken; the value
				// type below is handled the same way.
				ext.KeyReferencedEntityName = dataStore.GetEntities(types[0]).ElementAt(0).EntityName;
			}

			if (!dataStore.GetEntities(types[1]).IsEmpty())
			{
				ext.ValueReferencedEntityName = dataStore.GetEntities(types[1]).ElementAt(0).EntityName;
			}
		}
	}
}

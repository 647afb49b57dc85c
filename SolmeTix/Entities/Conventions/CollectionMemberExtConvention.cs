/*
 * Marks a member as a collection when its storage type matches IEnumerable<>, then sets the flag
 * back to false for string, byte[] and dictionary types; other types leave the flag untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolmeTix.Entities.Mappings;

namespace SolmeTix.Entities.Conventions
{
    internal class CollectionMemberExtConvention : MappingConvention<CollectionMemberParam>
    {
        public override void Apply(CollectionMemberParam ext)
        {
            var owner = ext.Owner;
            var type = owner.StorageType;
            if (type.Is(typeof (IEnumerable<>)))
                ext.IsCollection = true;
            if ((type == typeof(string)) || (type == typeof(byte[])) || type.Is(typeof(IDictionary<,>)))
                ext.IsCollection = false;
        }
    }
}

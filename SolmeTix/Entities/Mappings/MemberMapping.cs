/*
 * Describes one mapped member of an entity: its name, its CLR type, its reflection MemberInfo and
 * its owning EntityMapping. Each constructor fills these through Init, and they can't be changed
 * afterwards. StorageType gives the type that is actually stored. It is the StorageType of the
 * TypeConverterMemberParam's converter when one is set, and otherwise the member type.
 */
using System;
using System.Reflection;
using SolmeTix.Utils;
using SolmeTix.Metadata;
using SolmeTix.Actions.PropertyAccess;

namespace SolmeTix.Entities.Mappings
{
    public sealed class MemberMapping : Metadata<MemberMapping>
    {
        /// <summary>
        /// Used when there is no reflection member, so Member stays null. Unlike the other
        /// constructors, this one does not check entity.
        /// </summary>
        internal MemberMapping(string memberName, Type memberType, EntityMapping entity)
        {
            Guard.Null(() => memberName);
            Guard.Null(() => memberType);
            Init(memberName, memberType, null, entity);
        }

        internal MemberMapping(FieldInfo field, EntityMapping entity)
        {
            Guard.Null(() => field);
            Guard.Null(() => entity);
            Init(field.Name, field.FieldType, field, entity);
        }

        internal MemberMapping(PropertyInfo property, EntityMapping entity)
        {
            Guard.Null(() => property);
            Guard.Null(() => entity);
            Init(property.Name, property.PropertyType, property, entity);
        }

        private void Init(string memberName, Type memberType, MemberInfo member, EntityMapping entity)
        {
            Member = member;
            MemberName = memberName;
            Entity = entity;
            MemberType = memberType;
        }

        public string MemberName { get; private set; }

        public MemberInfo Member { get; private set; }

        public EntityMapping Entity { get; private set; }

        public Type MemberType { get; private set; }

        public Type StorageType
        {
            get
            {
                // For example, an int member whose converter reports string gives string here, and
                // with no converter it gives int.
                var converterParam = GetParameter<TypeConverterMemberParam>();
                if (converterParam.Converter == null)
                    return MemberType;
                else
                    return converterParam.Converter.StorageType;
            }
        }

        public override string ToString()
        {
            // Produces text such as "Member 'Order.Total'".
            return "Member '{0}.{1}'".FormatWith(Entity.EntityName, MemberName);
        }
    }
}

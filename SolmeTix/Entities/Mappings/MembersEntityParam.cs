/*
 * Keeps an entity's member mappings keyed by member name, built either from a name and type or
 * from a reflected property or field, each with this parameter's owner. Adding a name that is
 * already present keeps the first mapping and returns null. SortedMembers returns a freshly sorted
 * copy on each read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SolmeTix.Entities.Mappings
{
    public sealed class MembersEntityParam : EntityParameter
    {
        readonly Dictionary<string, MemberMapping> _members = new Dictionary<string, MemberMapping>();

        public IEnumerable<MemberMapping> Members
        {
            get { return _members.Values; }
        }

        /// <summary>
        /// Order is key members first, then members without a type converter, then members with
        /// one, each group ordered by member name. For example, key Id, plain Name and converted
        /// Blob come out as Id, Name, Blob.
        /// </summary>
        public IEnumerable<MemberMapping> SortedMembers
        {
            get
            {
                // Sorting a copy leaves the dictionary and its Members view untouched.
                List<MemberMapping> sortedList = new List<MemberMapping>(Members);

                sortedList.Sort((x, y) =>
                {
                    // Null entries sort ahead of all others.
                    if (x == null && y == null)
                        return 0;
                    if (x == null)
                        return -1;
                    if (y == null)
                        return 1;

                    bool xIsKey = x.IsKeyMember();
                    bool yIsKey = y.IsKeyMember();
                    if (xIsKey != yIsKey)
                    {
                        return xIsKey ? -1 : 1;
                    }
                    bool xHasConverter = x.GetParameter<TypeConverterMemberParam>().Converter != null;
                    bool yHasConverter = y.GetParameter<TypeConverterMemberParam>().Converter != null;
                    if (xHasConverter != yHasConverter)
                    {
                        return xHasConverter ? 1 : -1;
                    }

                    // String.CompareTo uses the current culture, so the order of names can vary
                    // with culture.
                    return x.MemberName.CompareTo(y.MemberName);
                });

                return sortedList;
            }
        }

        public MemberMapping AddMember(string memberName, Type memberType)
        {
            return AddMember(CreateMember(memberName, memberType));
        }
        public MemberMapping AddMember(MemberInfo member)
        {
            return AddMember(CreateMember(member));
        }

        public bool RemoveMember(string memberName)
        {
            return _members.TryRemove(memberName);
        }

        public MemberMapping GetMember(string memberName)
        {
            return _members.FindOrDefault(memberName);
        }

        private MemberMapping CreateMember(string memberName, Type memberType)
        {
            return new MemberMapping(memberName, memberType, Owner);
        }
        private MemberMapping CreateMember(MemberInfo member)
        {
            if (member is PropertyInfo)
                return new MemberMapping((PropertyInfo)member, Owner);
            else if (member is FieldInfo)
                return new MemberMapping((FieldInfo)member, Owner);
            // Only properties and fields can be mapped; methods, events and other members throw
            // NotSupportedException.
            throw new NotSupportedException();
        }

        private MemberMapping AddMember(MemberMapping memberMapping)
        {
            if (memberMapping == null)
                return null;
            // A duplicate name returns null instead of throwing, so callers must check the result.
            if (_members.ContainsKey(memberMapping.MemberName))
                return null;

            _members.Add(memberMapping.MemberName, memberMapping);
            return memberMapping;
        }
    }
}

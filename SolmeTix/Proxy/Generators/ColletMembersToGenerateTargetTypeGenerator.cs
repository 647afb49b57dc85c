/*
 * Proxy-generation step, run after interface collection and before the abstract proxy type is
 * defined, that fills info.MembersToGenerate for every configuration. It drops interfaces
 * implemented by configured aspect types. It then lists the base type's overridable instance
 * members that pass CanWrapMember, followed by the properties, events and non-special methods of
 * the remaining interfaces.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using SolmeTix.Proxy.Generators.MemberGenerators;
using SolmeTix.Proxy.Configuration;

namespace SolmeTix.Proxy.Generators
{
	public class ColletMembersToGenerateTargetTypeGenerator : BaseProxyGenerator
	{
		public override IEnumerable<System.Type> RunsAfter
		{
			get { yield return typeof(CollectTargetTypeInterfacesGenerator); }
		}

		public override IEnumerable<System.Type> RunsBefore
		{
			get { yield return typeof(DefineAbstractProxyTypeBuilderGenerator); }
		}

		public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			return true;
		}

		public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			HashSet<System.Type> interfaces = new HashSet<System.Type>(info.Interfaces);

			foreach (var aspectType in config.Aspects())
				interfaces.ExceptWith(aspectType.GetInterfaces());

			// Replaces any list set by an earlier step.
			info.MembersToGenerate = new List<MemberInfo>();

			var membersToBuild = new List<MemberInfo>();
			membersToBuild.AddRange(interfaces.SelectMany(x => x.GetProperties().Cast<MemberInfo>()));
			membersToBuild.AddRange(interfaces.SelectMany(x => x.GetEvents().Cast<MemberInfo>()));
			// IsSpecialName filters out accessor methods such as get_ and add_, which are covered
			// by the property and event entries.
			membersToBuild.AddRange(interfaces.SelectMany(x => x.GetMethods().Where(m => !m.IsSpecialName).Cast<MemberInfo>()));

			foreach (var member in GetTypeOverridableMembers(info.BaseType))
				if (CanWrapMember(member))
					info.MembersToGenerate.Add(member);


			membersToBuild.ForEach(member =>
			{
				info.MembersToGenerate.Add(member);
			});
		}

		private IEnumerable<MemberInfo> GetTypeOverridableMembers(System.Type type)
		{
			var result = new List<MemberInfo>();

			foreach (var property in type.GetProperties(AllInstanceMembers))
				if ((property.CanRead && IsOverridableMethod(property.GetGetMethod(true))) ||
					(property.CanWrite && IsOverridableMethod(property.GetSetMethod(true))))
					result.Add(property);

			foreach (var @event in type.GetEvents(AllInstanceMembers))
				if (IsOverridableMethod(@event.GetAddMethod(true)))
					result.Add(@event);

			foreach (var method in type.GetMethods(AllInstanceMembers).Where(m => !m.IsSpecialName))
				if (IsOverridableMethod(method))
					result.Add(method);

			return result;
		}

		private bool CanWrapMember(MemberInfo member)
		{
			// Interface-declared members are always kept.
			if (member.DeclaringType.IsInterface)
				return true;

			EventInfo @event = member as EventInfo;
			if (@event != null)
				return false;

			PropertyInfo property = member as PropertyInfo;
			// Properties reaching this point already passed the overridability check in
			// GetTypeOverridableMembers.
			if (property != null)
				return true;

			MethodInfo method = member as MethodInfo;
			if (method == null)
				return false;
			// The parameterless Finalize is excluded even though it is virtual.
			if (method.Name == "Finalize" && (method.GetParameters().Length == 0))
				return false;

			if (method.IsVirtual)
				return true;
			return false;
		}

		private bool IsOverridableMethod(MethodInfo method)
		{
			// Sealed overrides are excluded by IsFinal, and private or internal-only methods by
			// the access checks, so only public, protected and protected internal virtual members
			// remain.
			return
				method.IsVirtual &&
				!method.IsFinal &&
				(method.IsPublic ||
				 method.IsFamily ||
				 method.IsFamilyOrAssembly);
		}
	}
}

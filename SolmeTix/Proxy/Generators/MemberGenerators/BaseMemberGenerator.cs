/*
 * Base for member generators, each of which runs only when the proxy generation stage equals its
 * own stage; it also forms explicit interface implementation names.
 */
using System;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators.MemberGenerators
{
    public abstract class BaseMemberGenerator<MEMBER, INFO>
        : BaseGenerator<MEMBER, INFO>
        where MEMBER : MemberInfo
        where INFO : IMemberGenerationInfo
    {
		protected abstract GenerationStage GenerationStage { get; }

		public abstract override void Build(MEMBER memberInfo, INFO info);

		public override bool CanBuild(MEMBER memberInfo, INFO info)
		{
			return info.ProxyGenerationInfo.GenerationStage == GenerationStage;
		}

		protected string GetInterfaceImplementationName(MemberInfo memberInfo)
		{
			// Example: Dispose declared on System.IDisposable gives System.IDisposable.Dispose.
			return "{0}.{1}".FormatWith(memberInfo.DeclaringType.FullName, memberInfo.Name);
		}

		public override string Context { get { return "MemberGenerator"; } }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Aspects;
using SolmeTix.Proxy.Generators;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Utils;
using SolmeTix.Container;
using SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators.ItemPropertyGenerators;

namespace SolmeTix.Proxy.Generators
{
	/// <summary>
	/// Stores the information about the current generation.
	/// </summary>
	public class ProxyGenerationInfo : IProxyGenerationInfo, Generators.MemberGenerators.IMemberGenerationInfo
	{
		/// <summary>
		/// Every proxy is emitted into one run-only dynamic assembly and module, created on first
		/// use and shared afterwards.
		/// </summary>
		private static readonly LazyProperty<ModuleBuilder> _proxiesModuleBuilder
			= new LazyProperty<ModuleBuilder>(() =>
			{
				var name = new AssemblyName(Constants.ProxyAssemblyName);
				var asmBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
				return asmBuilder.DefineDynamicModule("ProxiesModule");
			});

		/// <summary>
		/// Gets a common ModuleBuilder that is used for proxy generations.
		/// </summary>
		public static ModuleBuilder ProxiesModuleBuilder
		{
			get { return _proxiesModuleBuilder.Value; }
		}

		/// <summary>
		/// Cached reflection handles used by the emitted IL, so lookups are not repeated for each
		/// proxy.
		/// </summary>
		public static readonly MethodInfo DictionaryTryGet
			= typeof(IDictionary<string, object>).GetMethod("TryGetValue");
		public static readonly MethodInfo DictionaryCount
			= typeof(ICollection<KeyValuePair<string, object>>).GetProperty("Count").GetGetMethod();
		/// <summary>
		/// Signature of the proxy's dictionary constructor: a single IDictionary&lt;string,
		/// object&gt;.
		/// </summary>
		public static readonly Type[] CtorArgsTypes
			= new[] { 
				typeof(IDictionary<string, object>)  
			};
		public static readonly ConstructorInfo ProxyAttributeCtor
			= typeof(ProxyAttribute).GetConstructor(new[] { typeof(Type) });
		public static readonly ConstructorInfo NotImplementedExceptionCtor
			= typeof(NotImplementedException).GetConstructor(Type.EmptyTypes);

		/// <summary>
		/// Gets or sets the current stage of the generation.
		/// </summary>
		public GenerationStage GenerationStage { get; set; }

		/// <summary>
		/// Gets or sets the generated type TypeId.
		/// </summary>
		public int TypeId { get; set; }

		/// <summary>
		/// Gets or sets the type to generate a proxy for.
		/// </summary>
		public Type GenerationType { get; set; }

		/// <summary>
		/// Gets or sets the base type of the proxy to generate. Could be abstract proxy type or the currently generatet proxy type.
		/// </summary>
		public Type BaseType { get; set; }

		/// <summary>
		/// Gets or sets the aspects required to generate the proxy.
		/// </summary>
		public IEnumerable<Type> Aspects { get; set; }

		/// <summary>
		/// Gets or sets the interfaces which members has to be implemented by the proxy.
		/// </summary>
		public Type[] Interfaces { get; set; }

		/// <summary>
		/// Gets or sets the members to generate.
		/// </summary>
		public ICollection<MemberInfo> MembersToGenerate { get; set; }

		/// <summary>
		/// Gets or sets the TypeBuilder to generate the current proxy.
		/// </summary>
		public TypeBuilder ProxyTypeBuilder { get; set; }

		/// <summary>
		/// The original type constructor, that sets an IDictionay{string, object} to the proxy instance.
		/// </summary>
		public ConstructorBuilder DictionaryCtor { get; set; }

		/// <summary>
		/// Gets or sets the generated abstract proxy base type.
		/// </summary>
		public Type AbstractProxyType { get; set; }

		/// <summary>
		/// Gets or set the current member index.
		/// </summary>
		public int CurrentMemberIndex { get; set; }

		/// <summary>
		/// The proxy type static constructor.
		/// </summary>
		public ConstructorBuilder StaticCtor { get; set; }

		/// <summary>
		/// The proxy type default constructor.
		/// </summary>
		public ConstructorBuilder DefaultCtor { get; set; }

		/// <summary>
		/// Gets or sets the currently generated static field builder.
		/// </summary>
		public FieldBuilder CurrentField { get; set; }

		/// <summary>
		/// Gets or sets the currently generated static getter builder.
		/// </summary>
		public MethodBuilder CurrentStaticGetter { get; set; }

		/// <summary>
		/// Gets or sets the currently generated static setter builder.
		/// </summary>
		public MethodBuilder CurrentStaticSetter { get; set; }

		/// <summary>
		/// Gets or sets the currently processed abstract member PropertyBuilder.
		/// </summary>
		public PropertyBuilder CurrentAbstractMember { get; set; }


		/// <summary>
		/// Always returns this instance; the setter ignores the value it is given.
		/// </summary>
		IProxyGenerationInfo Generators.MemberGenerators.IMemberGenerationInfo.ProxyGenerationInfo
		{
			get { return this; }
			set { }
		}


		/// <summary>
		/// Gets or sets the generated type.
		/// </summary>
		public Type GeneratedType { get; set; }
	}
}

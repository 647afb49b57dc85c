/*
 * Adds IL to the proxy's static constructor that fills a property's static field. It looks up the
 * static getter and setter methods on the abstract proxy type by the names the base class
 * computes. It wraps them in a Func and an Action taking the abstract proxy instance and the
 * property value. It then passes both, with the property name, to the field type's constructor and
 * stores the result. Because it reads info.StaticPropertyFiled, it is ordered after
 * StaticPropertyFieldGenerator.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
	public class StaticCtorInitializationGenerator : BasePropertyGenerator
	{
		protected override GenerationStage GenerationStage
		{
			get { return GenerationStage.TargetProxy; }
		}

		public override IEnumerable<Type> RunsAfter
		{
			get { yield return typeof(StaticPropertyFieldGenerator); }
		}

		public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
		{
			var il = info.ProxyGenerationInfo.StaticCtor.GetILGenerator();

			var type = info.ProxyGenerationInfo.AbstractProxyType;

			var staticGetMethod = type.GetMethod(GetStaticGetMethodName(property, info), AllStaticMembers);
			var staticSetMethod = type.GetMethod(GetStaticSetMethodName(property, info), AllStaticMembers);

			var funcType = typeof(Func<,>).MakeGenericType(type, property.PropertyType);
			var funcConstructor = funcType.GetConstructor(AllInstanceMembers, null, new Type[] { typeof(object), typeof(IntPtr) }, null);

			var actionType = typeof(Action<,>).MakeGenericType(type, property.PropertyType);
			var actionConstructor = actionType.GetConstructor(AllInstanceMembers, null, new Type[] { typeof(object), typeof(IntPtr) }, null);

			var actionParameterConstructor = info.StaticPropertyFiled.FieldType.GetConstructor(AllInstanceMembers, null, new Type[] { funcType, actionType, typeof(string) }, null);

			// A null target plus Ldftn builds delegates over the static methods; the instance is
			// passed explicitly as the first delegate argument.
			il.Emit(OpCodes.Ldnull);
			il.Emit(OpCodes.Ldftn, staticGetMethod);
			il.Emit(OpCodes.Newobj, funcConstructor);

			il.Emit(OpCodes.Ldnull);
			il.Emit(OpCodes.Ldftn, staticSetMethod);
			il.Emit(OpCodes.Newobj, actionConstructor);

			il.Emit(OpCodes.Ldstr, property.Name);

			il.Emit(OpCodes.Newobj, actionParameterConstructor);
			il.Emit(OpCodes.Stsfld, info.StaticPropertyFiled);
		}
	}
}

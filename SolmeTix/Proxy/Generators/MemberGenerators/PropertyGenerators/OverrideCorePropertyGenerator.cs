/*
 * In the target proxy stage, this generator overrides the core property as a protected property
 * whose accessors call GetValue and SetValue on the static property field. It lists
 * StaticPropertyFieldGenerator in RunsAfter, because it reads info.StaticPropertyFiled. It then
 * stores the new property in info.CoreProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
	public class OverrideCorePropertyGenerator : BasePropertyGenerator
	{
		protected override GenerationStage GenerationStage
		{
			get { return GenerationStage.TargetProxy; }
		}

		public override IEnumerable<Type> RunsAfter
		{
			get
			{
				yield return typeof(StaticPropertyFieldGenerator);
			}
		}

		public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
		{
			// GetValue and SetValue are looked up by name on the static field's own type, and that
			// type decides their signatures.
			var getValue = info.StaticPropertyFiled.FieldType.GetMethod("GetValue");
			var setValue = info.StaticPropertyFiled.FieldType.GetMethod("SetValue");
			var coreName = GetCorePropertyName(property, info);
			info.CoreProperty = info
				.ProxyGenerationInfo
				.ProxyTypeBuilder
				.Define(new Property(coreName)
				.OfType(property.PropertyType)
				.Protected()
				.Override()
				.WithGetterBody(il =>
				{
					il.Emit(OpCodes.Ldsfld, info.StaticPropertyFiled);
					// The proxy instance is passed to GetValue, so the static field is shared
					// while the value read comes from this object.
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Call, getValue);
					il.Emit(OpCodes.Ret);
				})
				.WithSetterBody(il =>
				{
					il.Emit(OpCodes.Ldsfld, info.StaticPropertyFiled);
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Ldarg_1);
					il.Emit(OpCodes.Call, setValue);
					// SetValue's return value is popped so that the stack is empty before the
					// setter returns void.
					il.Emit(OpCodes.Pop);
					il.Emit(OpCodes.Ret);
				}));
		}
	}
}

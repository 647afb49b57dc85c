/*
 * In the abstract proxy stage, this generator implements each interface-declared property as a
 * property of the same name and type that forwards to info.CoreProperty. It lists the three
 * core-property generators in RunsAfter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
	public class InterfaceImplementationPropertyGenerator : BasePropertyGenerator
	{
		protected override GenerationStage GenerationStage
		{
			get { return GenerationStage.AbstractProxy; }
		}

		public override IEnumerable<Type> RunsAfter
		{
			get
			{
				yield return typeof(CorePropertyForImplementedPropertyGenerator);
				yield return typeof(CorePropertyForNonImplementedPropertyGenerator);
				yield return typeof(CorePropertyForNonImplementedCalculatedPropertyGenerator);
			}
		}

		/// <summary>
		/// Only properties declared on an interface are handled, on top of whatever the base
		/// CanBuild checks.
		/// </summary>
		public override bool CanBuild(PropertyInfo property, IPropertyGenerationInfo info)
		{
			return base.CanBuild(property, info)
				&& property.DeclaringType.IsInterface;
		}

		/// <summary>
		/// The new property gets a getter and a setter only where the interface property has them,
		/// and Implements ties it to the declaring interface.
		/// </summary>
		public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
		{
			info.ProxyGenerationInfo
				.ProxyTypeBuilder
				.Define(new Property(property.Name)
				.OfType(property.PropertyType)
				.Implements(property.DeclaringType)
				.CanReadIf(property.CanRead)
				.CanWriteIf(property.CanWrite)
				.WithGetterBody(il =>
				{
					// The core property's accessors are fetched with nonPublic set to true, so a
					// protected core property is found as well. Callvirt is used so that an
					// override on the target proxy is the one that runs.
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Callvirt, info.CoreProperty.GetGetMethod(true));
					il.Emit(OpCodes.Ret);
				})
				.WithSetterBody(il =>
				{
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Ldarg_1);
					il.Emit(OpCodes.Callvirt, info.CoreProperty.GetSetMethod(true));
					il.Emit(OpCodes.Ret);
				}));
		}
	}
}

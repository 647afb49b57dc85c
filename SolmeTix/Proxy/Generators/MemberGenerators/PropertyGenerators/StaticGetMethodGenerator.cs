/*
 * In the abstract-proxy stage, after the three core-property generators, defines a protected
 * static method on the proxy type. It takes the proxy instance and returns the value read through
 * the getter of `info.CoreProperty`, so the property can be read through a static call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators {
	public class StaticGetMethodGenerator : BasePropertyGenerator {
		protected override GenerationStage GenerationStage {
			get { return GenerationStage.AbstractProxy; }
		}

		public override IEnumerable<Type> RunsAfter {
			get {
				yield return typeof(CorePropertyForImplementedPropertyGenerator);
				yield return typeof(CorePropertyForNonImplementedPropertyGenerator);
				yield return typeof(CorePropertyForNonImplementedCalculatedPropertyGenerator);
			}
		}

		public override void Build(PropertyInfo property, IPropertyGenerationInfo info) {
			string name = GetStaticGetMethodName(property, info);
			info.ProxyGenerationInfo.ProxyTypeBuilder.Define(new Method(name).Protected().Static().Returns(property.PropertyType).WithParameters(new Parameter("instance").OfType(info.ProxyGenerationInfo.ProxyTypeBuilder)).WithBody(il => {
				il.Emit(OpCodes.Ldarg_0);

				// Passing true also returns a non-public getter, which a plain `GetGetMethod()`
				// would not find.
				var propertyGetMethodInfo = info.CoreProperty.GetGetMethod(true);
				il.Emit(OpCodes.Call, propertyGetMethodInfo);

				il.Emit(OpCodes.Ret);
			}));
		}
	}
}

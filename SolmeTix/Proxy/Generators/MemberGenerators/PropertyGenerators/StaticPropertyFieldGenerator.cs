/*
 * In the target-proxy stage, defines for a property a private static field of type
 * Property<AbstractProxyType, PropertyType> on the proxy type, and stores that field's builder in
 * the property info.
 */
#region Using Directives

using System;
using System.Reflection;
using SolmeTix.Aspects;
using SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators;
using SolmeTix.Proxy.Helpers;
using SolmeTix.Utils;

#endregion

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators {
	public class StaticPropertyFieldGenerator : BasePropertyGenerator {
		protected override GenerationStage GenerationStage {
			get { return GenerationStage.TargetProxy; }
		}

		public override void Build(PropertyInfo property, IPropertyGenerationInfo info) {
			// Tildes are removed from the core name before it is wrapped: a core name ~Age would
			// give the field ~_AgeProperty.
			string fieldName = "~_{0}Property".FormatWith(GetCorePropertyName(property, info).Replace("~", ""));
			var type = typeof(Property<,>).MakeGenericType(info.ProxyGenerationInfo.AbstractProxyType, property.PropertyType);
			info.StaticPropertyFiled = info.ProxyGenerationInfo.ProxyTypeBuilder
				.Define(new Field(fieldName).OfType(type).Private().Static());
		}
	}
}

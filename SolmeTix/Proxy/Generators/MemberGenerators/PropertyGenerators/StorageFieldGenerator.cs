/*
 * Gives a property a private backing field on the abstract proxy when no concrete base
 * implementation exists, and keeps the FieldBuilder in info.StorageField.
 */
using System;
using System.Reflection;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
	public class StorageFieldGenerator : BasePropertyGenerator
	{
		protected override GenerationStage GenerationStage
		{
			get { return GenerationStage.AbstractProxy; }
		}

		public override bool CanBuild(PropertyInfo property, IPropertyGenerationInfo info)
		{
			if(!base.CanBuild(property, info))
			{
				return false;
			}

			// A read-only Calculated property gets no field.
			if (property.GetCustomAttribute<CalculatedAttribute>(false) != null && !property.CanWrite)
			{
				return false;
			}

			var baseProp = GetBaseTypePropertyImplementation(property, info);

			return baseProp == null || baseProp.IsAbstract();
		}

		public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
		{
			var typeBuilder = info.ProxyGenerationInfo.ProxyTypeBuilder;

			// Example: property Name at member index 3 gets the field "~_Name3".
			info.StorageField = typeBuilder.Define(new SolmeTix.Proxy.Helpers.Field("~_{0}{1}".FormatWith(property.Name, info.CurrentMemberIndex))
				.OfType(property.PropertyType)
				.Private());
		}
	}
}

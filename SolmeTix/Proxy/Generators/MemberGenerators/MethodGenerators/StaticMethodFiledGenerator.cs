/*
 * Defines, on the target proxy type, a private static field whose type is a method delegate
 * matching the proxied method, and stores it in info.StaticMethodFiled. A method returning void
 * gets ActionMethod over the abstract proxy type and its parameter types. Any other method gets
 * FuncMethod over the same types with the return type last. Methods with four or more parameters
 * throw NotSupportedException.
 */
using System;
using System.Reflection;

using SolmeTix.Aspects;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators
{
	public class StaticMethodFiledGenerator : BaseMethodGenerator
	{
		protected override GenerationStage GenerationStage
		{
			get { return GenerationStage.TargetProxy; }
		}

		public override void Build(MethodInfo method, IMethodGenerationInfo info)
		{
			// The core name loses every "~" and is then wrapped again. For example, method Save at
			// member index 3 gives "~Save3", then "Save3", then "~_Save3Method".
			string fieldName = GetCoreMethodName(method, info).Replace("~", "");
			fieldName = "~_{0}Method".FormatWith(fieldName);
			var abstractType = info.ProxyGenerationInfo.AbstractProxyType;

			var parameters = method.GetParameters();
			Type fieldType;
			// The abstract proxy type is always the first type argument. For example, string
			// Find(int) becomes FuncMethod<abstractType, int, string>.
			if (method.ReturnType == typeof(void))
			{
				switch (parameters.Length)
				{
					case 0:
						fieldType = typeof(ActionMethod<>).MakeGenericType(abstractType);
						break;

					case 1:
						fieldType = typeof(ActionMethod<,>).MakeGenericType(abstractType, parameters[0].ParameterType);
						break;

					case 2:
						fieldType = typeof(ActionMethod<,,>).MakeGenericType(abstractType, parameters[0].ParameterType, parameters[1].ParameterType);
						break;

					case 3:
						fieldType = typeof(ActionMethod<,,,>).MakeGenericType(abstractType, parameters[0].ParameterType, parameters[1].ParameterType, parameters[2].ParameterType);
						break;

					default:
						throw new NotSupportedException("ProxyGenerator supports only method with less than 4 parameters");
				}
			}
			else
			{
				switch (parameters.Length)
				{
					case 0:
						fieldType = typeof(FuncMethod<,>).MakeGenericType(abstractType, method.ReturnType);
						break;

					case 1:
						fieldType = typeof(FuncMethod<,,>).MakeGenericType(abstractType, parameters[0].ParameterType, method.ReturnType);
						break;

					case 2:
						fieldType = typeof(FuncMethod<,,,>).MakeGenericType(abstractType, parameters[0].ParameterType, parameters[1].ParameterType, method.ReturnType);
						break;

					case 3:
						fieldType = typeof(FuncMethod<,,,,>).MakeGenericType(abstractType, parameters[0].ParameterType, parameters[1].ParameterType, parameters[2].ParameterType, method.ReturnType);
						break;

					default:
						throw new NotSupportedException("ProxyGenerator supports only method with less than 4 parameters");
				}
			}
			// Private and static, so there is one field per proxy type, shared by all its
			// instances.
			info.StaticMethodFiled = info.ProxyGenerationInfo.ProxyTypeBuilder.Define(new Field(fieldName).OfType(fieldType).Private().Static());
		}
	}
}

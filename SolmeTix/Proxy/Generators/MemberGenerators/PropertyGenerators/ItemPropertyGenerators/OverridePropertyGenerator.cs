/*
 * Overrides a property in the target proxy with accessors that forward to static methods on the
 * proxy's base type. For each readable or writable accessor it defines a private static field of
 * an ActionMethod or FuncMethod wrapper type. It then appends IL to the proxy's static constructor
 * that builds an Action or Func over the base method named "~" plus the accessor name and member
 * index, and stores the wrapper in that field. Finally it emits an accessor body that calls the
 * wrapper's Invoke with this and the accessor's arguments. Accessors with more than three
 * parameters are rejected with NotSupportedException.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Aspects;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators.ItemPropertyGenerators
{
	public class OverridePropertyGenerator : BaseItemPropertyGenerator
	{
		protected override GenerationStage GenerationStage
		{
			get { return GenerationStage.TargetProxy; }
		}

		public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
		{
			var typeBuilder = info.ProxyGenerationInfo.ProxyTypeBuilder;

			// Index parameters are copied so indexers keep their signature; for plain properties
			// the array is empty.
			var parameters = property
								.GetIndexParameters()
								.Select(p => new Parameter(p.Name).OfType(p.ParameterType))
								.ToArray();

			typeBuilder.Define(new Property(property.Name)
									.OfType(property.PropertyType)
									.Public()
									.Override()
									.CanReadIf(property.CanRead)
									.CanWriteIf(property.CanWrite)
									.WithParams(parameters)
									.WithGetterBody(GenerateGetActionStaticField(property, info))
									.WithSetterBody(GenerateSetActionStaticField(property, info)));
		}

		private Action<ILGenerator> GenerateGetActionStaticField(PropertyInfo property, IPropertyGenerationInfo info)
		{
			if(!property.CanRead)
			{
				return (il) => { };
			}

			var method = property.GetGetMethod(true);

			// The field must be stored in info before GenerateStaticCtorInitialization runs,
			// because that method reads info.StaticPropertyFiled; the setter path later overwrites
			// it with its own field.
			info.StaticPropertyFiled = GenerateActionStaticField(info, method);

			GenerateStaticCtorInitialization(info, method);

			return OverridePropertyMethod(method, info.StaticPropertyFiled);
		}

		private Action<ILGenerator> GenerateSetActionStaticField(PropertyInfo property, IPropertyGenerationInfo info)
		{
			if(!property.CanWrite)
			{
				return (il) => { };
			}

			var method = property.GetSetMethod(true);

			info.StaticPropertyFiled = GenerateActionStaticField(info, method);

			GenerateStaticCtorInitialization(info, method);

			return OverridePropertyMethod(method, info.StaticPropertyFiled);
		}

		private void GenerateStaticCtorInitialization(IPropertyGenerationInfo info, MethodInfo method)
		{
			var il = info.ProxyGenerationInfo.StaticCtor.GetILGenerator();

			var type = info.ProxyGenerationInfo.ProxyTypeBuilder.BaseType;

			// Example: accessor get_Item at member index 4 looks for the static base method
			// "~get_Item4".
			var innerMethod = type.GetMethod(StringExtentions.FormatWith("~{0}{1}", method.Name, info.CurrentMemberIndex), Helper.AllStaticMembers);

			var methodParams = method.GetParameters();

			Type actionType;
			// The delegate takes the base instance first, then the accessor's parameters, then the
			// return type for getters. Example: int this[string k] gives Func<Base,string,int> for
			// get_Item and Action<Base,string,int> for set_Item. Zero parameters falls to the
			// default branch, and counts above three never reach here because
			// GenerateActionStaticField throws first.
			if(method.ReturnType == typeof(void))
			{
				switch(methodParams.Length)
				{
					case 1:
						actionType = typeof(Action<,>).MakeGenericType(type, methodParams[0].ParameterType); break;
					case 2:
						actionType = typeof(Action<,,>).MakeGenericType(type, methodParams[0].ParameterType, methodParams[1].ParameterType); break;
					case 3:
						actionType = typeof(Action<,,,>).MakeGenericType(type, methodParams[0].ParameterType, methodParams[1].ParameterType, methodParams[2].ParameterType); break;
					default:
						actionType = typeof(Action<>).MakeGenericType(type); break;
				}
			}
			else
			{
				switch(methodParams.Length)
				{
					case 1:
						actionType = typeof(Func<,,>).MakeGenericType(type, methodParams[0].ParameterType, method.ReturnType); break;
					case 2:
						actionType = typeof(Func<,,,>).MakeGenericType(type, methodParams[0].ParameterType, methodParams[1].ParameterType, method.ReturnType); break;
					case 3:
						actionType = typeof(Func<,,,,>).MakeGenericType(type, methodParams[0].ParameterType, methodParams[1].ParameterType, methodParams[2].ParameterType, method.ReturnType); break;
					default:
						actionType = typeof(Func<,>).MakeGenericType(type, method.ReturnType); break;
				}
			}

			var actionConstructor = actionType.GetConstructor(Helper.AllInstanceMembers, null, new Type[] { typeof(object), typeof(IntPtr) }, null);
			// The wrapper type must offer a constructor taking the delegate and the accessor name,
			// which the IL below calls.
			var actionParameterConstructor = info.StaticPropertyFiled.FieldType.GetConstructor(Helper.AllInstanceMembers, null, new Type[] { actionType, typeof(string) }, null);

			// Delegate constructors take a target object and a function pointer; null is the
			// target because the inner method is static.
			il.Emit(OpCodes.Ldnull);
			il.Emit(OpCodes.Ldftn, innerMethod);
			il.Emit(OpCodes.Newobj, actionConstructor);

			il.Emit(OpCodes.Ldstr, method.Name);

			il.Emit(OpCodes.Newobj, actionParameterConstructor);
			il.Emit(OpCodes.Stsfld, info.StaticPropertyFiled);
		}

		private static FieldBuilder GenerateActionStaticField(IPropertyGenerationInfo info, MethodInfo method)
		{
			// Example: set_Name at member index 2 gives the field "~_set_Name2".
			var fieldName = StringExtentions.FormatWith("{0}{1}", method.Name, info.CurrentMemberIndex);

			var type = info.ProxyGenerationInfo.ProxyTypeBuilder.BaseType;

			var methodParams = method.GetParameters();

			Type actionType;
			// The field type mirrors the delegate chosen in GenerateStaticCtorInitialization:
			// ActionMethod for void accessors, FuncMethod otherwise, with the base type first.
			if (method.ReturnType == typeof(void))
			{
				switch (methodParams.Length)
				{
					case 0:
						actionType = typeof(ActionMethod<>).MakeGenericType(type); break;
					case 1:
						actionType = typeof(ActionMethod<,>).MakeGenericType(type, methodParams[0].ParameterType); break;
					case 2:
						actionType = typeof(ActionMethod<,,>).MakeGenericType(type, methodParams[0].ParameterType, methodParams[1].ParameterType); break;
					case 3:
						actionType = typeof(ActionMethod<,,,>).MakeGenericType(type, methodParams[0].ParameterType, methodParams[1].ParameterType, methodParams[2].ParameterType); break;
					default:
						throw new NotSupportedException("ProxyGenerator supports only method with less than 4 parameters");
				}
			}
			else
			{
				switch (methodParams.Length)
				{
					case 0:
						actionType = typeof(FuncMethod<,>).MakeGenericType(type, method.ReturnType); break;
					case 1:
						actionType = typeof(FuncMethod<,,>).MakeGenericType(type, methodParams[0].ParameterType, method.ReturnType); break;
					case 2:
						actionType = typeof(FuncMethod<,,,>).MakeGenericType(type, methodParams[0].ParameterType, methodParams[1].ParameterType, method.ReturnType); break;
					case 3:
						actionType = typeof(FuncMethod<,,,,>).MakeGenericType(type, methodParams[0].ParameterType, methodParams[1].ParameterType, methodParams[2].ParameterType, method.ReturnType); break;
					default:
						throw new NotSupportedException("ProxyGenerator supports only method with less than 4 parameters");
				}
			}

			return info.ProxyGenerationInfo.ProxyTypeBuilder.Define(new Field(StringExtentions.FormatWith("~_{0}", fieldName))
																				.OfType(actionType)
																				.Private()
																				.Static());
		}

		private static Action<ILGenerator> OverridePropertyMethod(MethodInfo method, FieldBuilder actionField)
		{
			var invokeMethod = actionField.FieldType.GetMethod("Invoke");
			var methodParams = method.GetParameters();

			return (il) =>
					{
						il.Emit(OpCodes.Ldsfld, actionField);
						// Argument 0 is the proxy instance and fills the wrapper's first,
						// base-typed parameter.
						il.Emit(OpCodes.Ldarg_0);

						for (int i = 0; i < methodParams.Length; i++)
						{
							// Arguments 1 to 3 have short opcodes; later ones would need Ldarg_S
							// with the index, though more than three parameters are rejected
							// earlier.
							switch (i)
							{
								case 0:
									il.Emit(OpCodes.Ldarg_1);
									break;
								case 1:
									il.Emit(OpCodes.Ldarg_2);
									break;
								case 2:
									il.Emit(OpCodes.Ldarg_3);
									break;
								default:
									il.Emit(OpCodes.Ldarg_S, (byte)(i + 1));
									break;
							}
						}

						il.Emit(OpCodes.Call, invokeMethod);

						// A void accessor must leave an empty stack, so a value returned by Invoke
						// is discarded.
						if (method.ReturnType == typeof(void) && invokeMethod.ReturnType != null && invokeMethod.ReturnType != typeof(void))
						{
							il.Emit(OpCodes.Pop);
						}

						il.Emit(OpCodes.Ret);
					};
		}
	}
}

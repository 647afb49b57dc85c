/*
 * Two aspect emitters that differ in how emitted IL creates the aspect object. The static emitter
 * reports IsStatic true and builds the aspect with its parameterless constructor. The instance
 * emitter reports false and passes the current instance to a one-argument constructor. Neither
 * emits code before or after the aspect call.
 */
using System;
using System.Reflection.Emit;
using System.Reflection;
using SolmeTix.Aspects;
using SolmeTix.Validation;
using SolmeTix.Proxy.Helpers;
using SolmeTix.Utils;

namespace SolmeTix.Proxy
{
	internal class SimpleStaticAspectEmitter : AspectEmitter
	{
		public SimpleStaticAspectEmitter(Type aspectType)
			: base(aspectType)
		{
		}

		protected override bool IsStatic
		{
			get { return true; }
		}

		protected override void EmitConstructorCall(Type aspectType, ILGenerator il)
		{
			var ctor = aspectType.GetConstructor(Type.EmptyTypes);
			il.Emit(OpCodes.Newobj, ctor);
		}

		protected override void EmitBeforeAspectCall(Type aspectType, PropertyBuilder aspectProperty, ILGenerator il)
		{
		}

		protected override void EmitAfterAspectCall(Type aspectType, PropertyBuilder aspectProperty, Type returnType, ILGenerator il)
		{
		}
	}

	internal class InstanceAspectEmitter : AspectEmitter
	{
		public InstanceAspectEmitter(Type aspectType)
			: base(aspectType)
		{
		}

		protected override bool IsStatic
		{
			get { return false; }
		}

		protected override void EmitConstructorCall(Type aspectType, ILGenerator il)
		{
			// Picks the first constructor, in GetConstructors order, whose single parameter type
			// accepts the type that GetGenericArgument returns for Aspect<>.
			var type = aspectType.GetGenericArgument(typeof(Aspect<>));
			ConstructorInfo targetCtor = null;
			var ctors = aspectType.GetConstructors();
			foreach (var ctor in ctors)
			{
				var param = ctor.GetParameters();
				if (param.Length == 1 && param[0].ParameterType.IsAssignableFrom(type))
				{
					targetCtor = ctor;
					break;
				}
			}

			// Argument 0 (this, in an instance method) is pushed so that Newobj passes it as the
			// constructor's only argument.
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Newobj, targetCtor);
		}

		protected override void EmitBeforeAspectCall(Type aspectType, PropertyBuilder aspectProperty, ILGenerator il)
		{
		}

		protected override void EmitAfterAspectCall(Type aspectType, PropertyBuilder aspectProperty, Type returnType, ILGenerator il)
		{
		}
	}
}

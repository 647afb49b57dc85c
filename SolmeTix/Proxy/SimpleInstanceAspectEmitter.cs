/*
 * Emits the construction of an aspect instance for instance (non-static) members. No IL is added
 * before or after the aspect call.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Aspects;
using SolmeTix.Utils;

namespace SolmeTix.Proxy
{
    internal class SimpleInstanceAspectEmitter : AspectEmitter
    {
        protected override bool IsStatic
        {
            get { return false; }
        }

        public SimpleInstanceAspectEmitter(Type aspectType)
            : base(aspectType)
        {
        }

        protected override void EmitConstructorCall(Type aspectType, ILGenerator il)
        {
            // A parameterless constructor is preferred, and it needs nothing on the stack.
            ConstructorInfo constructorInfo = aspectType.GetConstructor(Type.EmptyTypes);

            if (constructorInfo != null)
            {
                il.Emit(OpCodes.Newobj, constructorInfo);
                return;
            }

            // Otherwise the aspect is taken to derive from SimpleAspect<X> and to have a
            // constructor taking X. For MyAspect : SimpleAspect<Order>, the constructor taking
            // Order receives arg 0, which in an instance method is this.
            Type outerObjectType = aspectType.GetGenericArgument(typeof(SimpleAspect<>));
            constructorInfo = aspectType.GetConstructor(new[] { outerObjectType });

            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Newobj, constructorInfo);
        }

        protected override void EmitBeforeAspectCall(Type aspectType, PropertyBuilder aspectProperty, ILGenerator il)
        {
            // do nothing
        }

        protected override void EmitAfterAspectCall(Type aspectType, PropertyBuilder aspectProperty, Type returnType, ILGenerator il)
        {
            // do nothing
        }
    }
}

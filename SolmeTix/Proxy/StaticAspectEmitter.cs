/*
 * Emits aspects held in a static field, so one instance, built with its public parameterless
 * constructor, serves every proxy instance of the generated type. Each generated member calls
 * BeginInvocation with the aspect and the proxy instance and runs the forwarded call inside a try
 * block. It calls EndInvocation on the aspect in the finally block.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace SolmeTix.Proxy
{
    class StaticAspectEmitter : AspectEmitter
    {
        public StaticAspectEmitter(Type aspectType)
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
            var aspectBegin = aspectType.GetMethod("BeginInvocation");

            il.Emit(OpCodes.Call, aspectProperty.GetGetMethod(true));

            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, aspectBegin);
            il.BeginExceptionBlock();
        }

        protected override void EmitAfterAspectCall(Type aspectType, PropertyBuilder aspectProperty, Type returnType, ILGenerator il)
        {
            var aspectEnd = aspectType.GetMethod("EndInvocation");

            // Stloc_0 and Ldloc_0 rely on this being the method's first local, as the prologue and
            // forwarding code declare none. For an int result the sequence is: call, stloc.0,
            // leave, finally with EndInvocation, then ldloc.0 before the caller's ret.
            if (returnType != typeof (void))
                il.DeclareLocal(returnType);

            var label = il.DefineLabel();

            if (returnType != typeof(void))
                il.Emit(OpCodes.Stloc_0);

            // Leave_S exits the try block, since a plain branch may not leave a protected region.
            il.Emit(OpCodes.Leave_S, label);

            il.BeginFinallyBlock();

            il.Emit(OpCodes.Call, aspectProperty.GetGetMethod(true));

            il.Emit(OpCodes.Call, aspectEnd);
            il.Emit(OpCodes.Endfinally);
            il.EndExceptionBlock();
            il.MarkLabel(label);

            if (returnType != typeof(void))
                il.Emit(OpCodes.Ldloc_0);
        }
    }
}

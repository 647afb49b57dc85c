/*
 * Adds to a proxy type under construction the members of an aspect's interfaces, each forwarding
 * to an aspect instance held in a generated field. EmitAspect closes the aspect type over the
 * generation type and defines a private field plus a lazily initializing private property for it.
 * It then implements the properties, events and ordinary methods of the aspect interfaces the base
 * type does not implement. Each body loads the aspect through the property, casts it to the
 * declaring interface, passes the arguments on and calls the member. Subclasses decide whether the
 * field is static, how the aspect is built and what IL surrounds the call.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;
using SolmeTix.Proxy.Generators;
using SolmeTix.Metadata;
using SR = System.Reflection;


namespace SolmeTix.Proxy
{
    [Export(typeof(IAspectEmitterProvider))]
    class StaticAspectEmitterProvider : AspectEmitterProvider
    {
        /// <summary>
        /// GetEmitter checks aspect types against this open generic base.
        /// </summary>
        protected override Type AspectBaseType
        {
            get { return typeof(SolmeTix.Aspects.StaticAspect<>); }
        }

        protected override IAspectEmitter GetAspectEmitter(Type aspectType)
        {
            return new StaticAspectEmitter(aspectType);
        }
    }

    public abstract class AspectEmitter : IAspectEmitter
    {
        private readonly Type _aspectType;

        protected AspectEmitter(Type aspectType)
        {
            _aspectType = aspectType;
        }

        /// <summary>
        /// A non-generic aspect type is used as is. A generic definition must have exactly one type
        /// parameter, bound to the generation type, e.g. StaticAspect&lt;&gt; with generation type
        /// Order gives StaticAspect&lt;Order&gt;. Any MakeGenericType failure, such as an unmet
        /// constraint, is rethrown as InvalidOperationException.
        /// </summary>
        public Type GetAspectType(Type generationType)
        {
            if (!_aspectType.IsGenericTypeDefinition)
                return _aspectType;

            var generics = _aspectType.GetGenericArguments();
            if (generics.Length > 1)
                throw new InvalidOperationException("Invalid aspect type {0}. Too many generic arguments".FormatWith(_aspectType));

            try
            {
                return _aspectType.MakeGenericType(generationType);
            }
            catch
            {
                throw new InvalidOperationException("Invalid aspect type {0} for generation type {1}"
                    .FormatWith(_aspectType, generationType));
            }
        }

        public void EmitAspect(TypeBuilder typeBuilder, Type generationType)
        {
            var aspectType = GetAspectType(generationType);
            var aspectField = GenerateAspectField(typeBuilder, aspectType);
            var aspectProperty = GenerateAspectProperty(typeBuilder, aspectField);

            // Interfaces the base type already implements are left out, so the aspect only adds
            // new members; one that a proxied interface merely declares is implemented here.
            var interfaces = (from i in aspectType.GetInterfaces()
                              where !typeBuilder.BaseType.Is(i)
                              select i).ToArray();

            foreach (var interfaceType in interfaces)
            {
                foreach (var member in interfaceType.GetMembers())
                {
                    var property = member as PropertyInfo;
                    if (property != null)
                        GeneratePropertyImpl(typeBuilder, aspectProperty, property);

                    var @event = member as EventInfo;
                    if (@event != null)
                        GenerateEventImpl(typeBuilder, aspectProperty, @event);

                    // Property and event accessors are special-name methods, so they are skipped
                    // here and produced by the property and event implementations instead.
                    var method = member as MethodInfo;
                    if (method != null && !method.IsSpecialName)
                        GenerateMethodImpl(typeBuilder, aspectProperty, method);
                }
            }
        }

        private FieldBuilder GenerateAspectField(TypeBuilder typeBuilder, Type aspectType)
        {
            // The name uses the closed type's Name, e.g. a type named StaticAspect`1 gives
            // ~aspectStaticAspect`1; a tilde cannot appear in a C# identifier, so no member
            // written in C# can share it.
            var name = "~aspect{0}".FormatWith(aspectType.Name);
            return typeBuilder.Define(Field(name)
                .OfType(aspectType)
                .Private()
                .StaticIf(IsStatic));
        }

        private PropertyBuilder GenerateAspectProperty(TypeBuilder typeBuilder, FieldBuilder aspectField)
        {
            var aspectType = aspectField.FieldType;
            var name = "~Aspect{0}".FormatWith(aspectType.Name);

            return typeBuilder.Define(Property(name)
                .OfType(aspectType)
                .Private()
                .StaticIf(IsStatic)
                .Readonly()
                .WithGetterBody(il =>
                {
                    // On the first read the field is null, so the aspect is built through
                    // EmitConstructorCall and stored; the field is then reloaded and returned, and
                    // later reads jump straight to the label. For instance fields, this is loaded
                    // before both the store and the final load.
                    Label isInitialized = il.DefineLabel();
                    if (!IsStatic) il.Emit(OpCodes.Ldarg_0);
                    il.Emit(IsStatic ? OpCodes.Ldsfld : OpCodes.Ldfld, aspectField);
                    il.Emit(OpCodes.Brtrue_S, isInitialized);
                    if (!IsStatic) il.Emit(OpCodes.Ldarg_0);
                    EmitConstructorCall(aspectType, il);
                    il.Emit(IsStatic ? OpCodes.Stsfld : OpCodes.Stfld, aspectField);
                    il.MarkLabel(isInitialized);
                    if (!IsStatic) il.Emit(OpCodes.Ldarg_0);
                    il.Emit(IsStatic ? OpCodes.Ldsfld : OpCodes.Ldfld, aspectField);
                    il.Emit(OpCodes.Ret);
                }));
        }

        private void GeneratePropertyImpl(TypeBuilder typeBuilder, PropertyBuilder aspectProperty, PropertyInfo property)
        {
            // Index parameters are copied so indexers keep their signature; an accessor the
            // interface property lacks gets an empty body together with a false CanRead or
            // CanWrite flag.
            ParameterInfo[] indexParameters = property.GetIndexParameters();
            var parameters = (from p in indexParameters
                              select Parameter(p.Name).OfType(p.ParameterType))
                                   .ToArray();

            typeBuilder.Define(Property(property.Name)
                .OfType(property.PropertyType)
                .Implements(property.DeclaringType)
                .CanReadIf(property.CanRead)
                .CanWriteIf(property.CanWrite)
                .WithParams(parameters)
                .WithGetterBody(property.CanRead
                    ? GenerateMethodBody(aspectProperty, property.GetGetMethod(true))
                    : il => { })
                .WithSetterBody(property.CanWrite
                    ? GenerateMethodBody(aspectProperty, property.GetSetMethod(true))
                    : il => { })
            );
        }

        private void GenerateEventImpl(TypeBuilder typeBuilder, PropertyBuilder aspectProperty, EventInfo @event)
        {
            // Both accessors forward to the aspect through the interface's own add and remove
            // methods.
            typeBuilder.Define(Event(@event.Name)
                .OfType(@event.EventHandlerType)
                .Implements(@event.DeclaringType)
                .WithAdderBody(GenerateMethodBody(aspectProperty, @event.GetAddMethod()))
                .WithRemoverBody(GenerateMethodBody(aspectProperty, @event.GetRemoveMethod()))
                );
        }

        private void GenerateMethodImpl(TypeBuilder typeBuilder, PropertyBuilder aspectProperty, MethodInfo method)
        {
            // Parameter names, types and in/out flags are copied from the interface method so the
            // generated method matches its signature.
            var parameters = Helper.GetMethodParameters(method);

            typeBuilder.Define(Method(method.Name)
                .Implements(method.DeclaringType)
                .Returns(method.ReturnType)
                .WithParameters(parameters)
                .WithBody(GenerateMethodBody(aspectProperty, method))
                );
        }

        private Action<ILGenerator> GenerateMethodBody(PropertyBuilder aspectProperty, MethodInfo method)
        {
            var aspectType = aspectProperty.PropertyType;
            var methodParams = method.GetParameters();
            // Layout: the subclass prologue, then the aspect (through its getter, after this for
            // instance properties) cast to the declaring interface, the arguments, a virtual call,
            // the subclass epilogue and a return.
            return il =>
            {
                EmitBeforeAspectCall(aspectType, aspectProperty, il);

                if (!IsStatic)
                {
                    il.Emit(OpCodes.Ldarg_0);
                }
                il.Emit(OpCodes.Call, aspectProperty.GetGetMethod(true));
                il.Emit(OpCodes.Castclass, method.DeclaringType);

                var methodParamsCount = methodParams.Length;
                // Argument i of the interface method is argument i+1 here, since argument 0 is the
                // proxy instance. The first three use the short opcodes, the rest Ldarg_S with a
                // byte index, e.g. the fourth parameter (i = 3) loads argument 4.
                for (int i = 0; i < methodParamsCount; i++)
                {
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

                // Callvirt dispatches through the interface to the aspect's implementation; any
                // result stays on the stack for the epilogue.
                il.Emit(OpCodes.Callvirt, method);
                EmitAfterAspectCall(aspectType, aspectProperty, method.ReturnType, il);
                il.Emit(OpCodes.Ret);
            };
        }

        /// <summary>
        /// True puts the aspect field and property on the type, shared by every proxy instance;
        /// false gives each instance its own.
        /// </summary>
        protected abstract bool IsStatic { get; }
        protected abstract void EmitConstructorCall(Type aspectType, ILGenerator il);
        protected abstract void EmitBeforeAspectCall(Type aspectType, PropertyBuilder aspectProperty, ILGenerator il);
        protected abstract void EmitAfterAspectCall(Type aspectType, PropertyBuilder aspectProperty, Type returnType, ILGenerator il);

        #region DSL

        protected Method Method(string name)
        {
            return new Method(name);
        }

        protected Parameter Parameter(string name)
        {
            return new Parameter(name);
        }

        protected Field Field(string name)
        {
            return new Field(name);
        }

        protected Property Property(string name)
        {
            return new Property(name);
        }

        protected Event Event(string name)
        {
            return new Event(name);
        }
        #endregion DSL

    }
}

/*
 * Describes a method to be emitted with Reflection.Emit and builds up its MethodAttributes, return
 * type and override target through chained calls. The fluent modifiers each rewrite the flags, so
 * where they conflict, the last call wins. Define turns the description into a MethodBuilder on a
 * TypeBuilder. It resolves the method being overridden or implemented, defines the parameters,
 * maps the override, and emits the body through the inherited generator.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Utils;


namespace SolmeTix.Proxy.Helpers
{
    public class Method : MethodBase<Method>
    {
        /// <summary>
        /// True when Define must map this method onto a base or interface method with
        /// DefineMethodOverride.
        /// </summary>
        protected bool Overrides { get; set; }
        protected Type ReturnType { get; set; }
        protected Type InterfaceType { get; set; }

        public Method(string name, MethodAttributes attributes)
            : this(name)
        {
            Attributes = Attributes.Add(attributes);
        }

        public Method(string name)
            : base(name)
        {
            Overrides = false;
            ReturnType = typeof(void);
            InterfaceType = null;
        }


        /// <summary>
        /// A static method cannot override, so the flag is dropped along with the instance-only
        /// attributes the base removes.
        /// </summary>
        protected override void SetStatic()
        {
            base.SetStatic();
            Overrides = false;
        }


        public Method Abstract()
        {
            // VtableLayoutMask has the same value as NewSlot, so removing it makes the abstract
            // method reuse the inherited slot.
            Attributes = Attributes
                 .Remove(MethodAttributes.Static)
                 .Remove(MethodAttributes.Final)
                 .Remove(MethodAttributes.VtableLayoutMask)
                 .Add(MethodAttributes.Virtual)
                 .Add(MethodAttributes.Abstract);


            return this;
        }

        public Method Virtual()
        {
            Attributes = Attributes
                .Remove(MethodAttributes.Static)
                .Add(MethodAttributes.Virtual);
            return this;
        }

        public Method Sealed()
        {
            Attributes = Attributes
                .Remove(MethodAttributes.Static)
                .Add(MethodAttributes.Virtual)
                .Add(MethodAttributes.Final);

            return this;
        }

        public Method Override()
        {
            Attributes = Attributes
                .Remove(MethodAttributes.Static)
                .Add(MethodAttributes.Virtual);

            Overrides = true;

            return this;
        }

        public Method New()
        {
            // The slot flag is cleared and then set again, so the method always ends with NewSlot,
            // which equals VtableLayoutMask, and hides the base member instead of overriding it.
            Attributes = Attributes
                 .Remove(MethodAttributes.Abstract)
                 .Remove(MethodAttributes.Static)
                 .Remove(MethodAttributes.VtableLayoutMask)
                 .Remove(MethodAttributes.PrivateScope)
                 .Add(MethodAttributes.VtableLayoutMask);

            Overrides = false;

            return this;
        }

        public Method Final()
        {
            Attributes = Attributes
                 .Remove(MethodAttributes.Abstract)
                 .Remove(MethodAttributes.Static)
                 .Remove(MethodAttributes.VtableLayoutMask)
                 .Remove(MethodAttributes.PrivateScope)
                 .Add(MethodAttributes.Final);
           
            Overrides = false;

            return this;
        }

        public Method Returns(Type type)
        {
            // Null means no return value and is stored as void.
            if (type == null)
                type = typeof(void);
            ReturnType = type;
            return this;
        }

        public Method Implements(Type interfaceType)
        {
            Guard.Null(() => interfaceType);
            Guard.If(!interfaceType.IsInterface, () => interfaceType, "Interface type expected.");

            InterfaceType = interfaceType;
            

            // An explicit interface implementation is made virtual, final and in a new slot, and
            // is never static or abstract.
            Attributes = Attributes
                .Remove(MethodAttributes.Static)
                .Remove(MethodAttributes.Abstract)
                .Add(MethodAttributes.Virtual)
                .Add(MethodAttributes.Final)
                .Add(MethodAttributes.VtableLayoutMask);

            Private();//interface methods are private implementation

            // Override sets Overrides, so Define maps the method to the interface member. Define
            // takes the interface branch first, so no visibility is copied from a base method.
            Override();
            return this;
        }

        static string GetFullName(Type type)
        {
            if (!type.IsGenericType)
                return type.FullName;

            var genericArgs = type.GetGenericArguments();
            // Drops the last two characters of the name, the arity suffix, for example the `1 in
            // List`1.
            var typeName = type.Name.Substring(0, type.Name.Length - 2);
            string genericArgsIdentities = null;
            for (int i = 0; i < genericArgs.Length; i++)
            {
                string argName = GetFullName(genericArgs[i]);
                if (genericArgsIdentities == null)
                    genericArgsIdentities = argName;
                else
                    genericArgsIdentities += "," + argName;
            }
            // Joins the trimmed name, the namespace and the comma-separated full names of the
            // generic arguments, in that order; each argument is expanded by the same recursion.
            return "{0}.{1}<{2}>".FormatWith(typeName, type.Namespace, genericArgsIdentities);
        }
        static string GetName(string name, Type interfaceType)
        {
            return "{0}.{1}".FormatWith(GetFullName(interfaceType), name);
        }

        public virtual MethodBuilder Define(TypeBuilder typeBuilder)
        {
            Guard.Null(() => typeBuilder);

            string name = Name;
            Type[] paramTypes = ParametersTypes;
            MethodInfo overidedMethod = null;

            //private interface methods
            if (InterfaceType != null)
            {
                // The emitted name is qualified with the interface name, the way explicit
                // implementations are named.
                name = GetName(name, InterfaceType);

                // The interface method is found by its plain name and the parameter types; only
                // public instance methods are searched.
                overidedMethod = InterfaceType.GetMethod(Name, BindingFlags.Instance | BindingFlags.Public, null, paramTypes, null);
            }
            else if (Overrides)
            {
                // The base method may be non-public, so both public and non-public instance
                // methods are searched, matched by name and parameter types.
                overidedMethod = typeBuilder.BaseType.GetMethod(Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, paramTypes, null);

                
                //clear visibility attributes
                ClearVisibility();

                //set the same visibility attribute as the member being overriden
                MethodAttributes accessModifier = overidedMethod.Attributes & MethodAttributes.MemberAccessMask;
                // Copying the base member's access flag keeps the override's visibility equal to
                // that of the member it overrides.
                Attributes = Attributes.Add(accessModifier);


            }

            var methodBuilder = typeBuilder.DefineMethod(name, Attributes, ReturnType, paramTypes);

            DefineParameters((paramBuilder, index) =>
            {
                paramBuilder.Define(methodBuilder, index);
            });


            if (Overrides)
            {
                // The method is mapped explicitly, which an interface implementation with a
                // qualified name needs because its name no longer matches the interface method.
                typeBuilder.DefineMethodOverride(methodBuilder, overidedMethod);
            }

            // The body is emitted last, after the method and its parameters are defined.
            GenerateBody(methodBuilder.GetILGenerator());

            return methodBuilder;
        }
    }

}

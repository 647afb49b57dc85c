/*
 * Fluent description of a property to emit on a TypeBuilder, held as getter and setter Method
 * builders plus type, index parameters and flags. Modifiers and type settings are forwarded to
 * both accessors as they are called. Define then settles the final name, readability and
 * writability, adds the index parameters to the accessors, and defines the property and each
 * enabled accessor.
 */
using System;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using SolmeTix.Utils;


namespace SolmeTix.Proxy.Helpers
{
    public class Property : MemberBase<Property>
    {
        protected Method Getter
        {
            get;
            set;
        }

        protected Method Setter
        {
            get;
            set;
        }

        protected Type PropertyType
        {
            get;
            set;
        }

        protected Type InterfaceImplType
        {
            get;
            set;
        }

        protected bool Overrides
        {
            get;
            set;
        }

        protected bool CanRead
        {
            get;
            set;
        }

        protected bool CanWrite
        {
            get;
            set;
        }

        protected Parameter[] IndexParams
        {
            get;
            set;
        }

        public Property(string name)
            : base(name)
        {
            // Accessor names are fixed here from the constructor name, marked SpecialName;
            // WithParams later renames them to get_Item and set_Item.
            Getter =
                new Method(
                    "get_{0}".FormatWith(name),
                    MethodAttributes.SpecialName);
            Setter =
                new Method(
                    "set_{0}".FormatWith(name),
                    MethodAttributes.SpecialName);

            // Defaults: readable, writable, of type object, not indexed, and not an interface
            // implementation.
            CanRead = true;
            CanWrite = true;
            PropertyType = typeof(object);
            InterfaceImplType = null;
            IndexParams = new Parameter[0];
        }

        #region Modifiers

        protected override void SetStatic()
        {
            Getter.Static();
            Setter.Static();
            // Because the interface is cleared, a Static call after Implements defines the
            // property under its plain name.
            InterfaceImplType = null;
        }

        protected override void SetPublic()
        {
            Getter.Public();
            Setter.Public();
        }

        protected override void SetPrivate()
        {
            Getter.Private();
            Setter.Private();
        }

        protected override void SetProtected()
        {
            Getter.Protected();
            Setter.Protected();
        }

        protected override void SetInternal()
        {
            Getter.Internal();
            Setter.Internal();
        }

        public Property Virtual()
        {
            // Virtual, Abstract, New and Implements clear the override flag, and Override sets it.
            // The last of these calls decides whether Define looks up a base property.
            Overrides = false;
            Getter.Virtual();
            Setter.Virtual();
            return this;
        }

        public Property Abstract()
        {
            Overrides = false;
            Getter.Abstract();
            Setter.Abstract();
            return this;
        }

        public Property Override()
        {
            Overrides = true;
            Getter.Override();
            Setter.Override();
            return this;
        }

        public Property New()
        {
            Overrides = false;
            Getter.New();
            Setter.New();
            return this;
        }

        /// <summary>
        /// Besides marking both accessors, the interface later prefixes the defined property name
        /// so that it becomes an explicit implementation.
        /// </summary>
        public Property Implements(Type interfaceType)
        {
            Getter.Implements(interfaceType);
            Setter.Implements(interfaceType);
            Overrides = false;
            InterfaceImplType = interfaceType;
            return this;
        }

        public Property OfType(Type propertyType)
        {
	        Guard.Null(() => propertyType);
			// Void is refused as well as null, since a property cannot have that type.
			Guard.If(propertyType == typeof(void), () => propertyType);

            PropertyType = propertyType;
            Getter.Returns(PropertyType);
            // The setter takes one parameter named value. For an indexed property, Define replaces
            // this list with the index parameters followed by value.
            Setter.WithParameters(
                new Parameter("value")
                    .OfType(PropertyType));
            return this;
        }

        public Property OfType<T>()
        {
            return OfType(typeof(T));
        }

        public Property CanReadIf(bool condition)
        {
            CanRead = condition;
            return this;
        }

        public Property CanWriteIf(bool condition)
        {
            CanWrite = condition;
            return this;
        }

        public Property WithGetterBody(Action<ILGenerator> generateGetter)
        {
            Getter.WithBody(generateGetter);
            return this;
        }

        public Property WithSetterBody(Action<ILGenerator> generateSetter)
        {
            Setter.WithBody(generateSetter);
            return this;
        }

        /// <summary>
        /// Unlike CanReadIf and CanWriteIf, these set both flags at once.
        /// </summary>
        public Property Readonly()
        {
            CanWrite = false;
            CanRead = true;
            return this;
        }

        public Property Writeonly()
        {
            CanWrite = true;
            CanRead = false;
            return this;
        }

        public Property WithParams(params Parameter[] parameters)
        {
            // Null or empty leaves the property unindexed and keeps the accessor names.
            if ((parameters == null) || (parameters.Length == 0))
                return this;

            Getter.Named("get_Item");
            Setter.Named("set_Item");
            IndexParams = parameters;
            return this;
        }

        #endregion Modifiers

        #region Building

        public virtual PropertyBuilder Define(TypeBuilder typeBuilder)
        {
            // Only the parameter types, in WithParams order; they also select the base property
            // when overriding.
            Type[] indexParameters = Type.EmptyTypes;
            if (IndexParams.Length > 0)
            {
                indexParameters = 
                    (from p in IndexParams
                     select p.ParameterType
                    ).ToArray();
            }

            // When overriding, readability and writability are copied from the base property,
            // overwriting Readonly or Writeonly; if no base property matches the name, type and
            // index, baseProperty is null and this throws.
            if (Overrides)
            {
                var baseProperty = typeBuilder.BaseType.GetProperty(
                    Name,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic,
                    null,
                    PropertyType,
                    indexParameters,
                    null);

                CanRead = baseProperty.CanRead;
                CanWrite = baseProperty.CanWrite;
            }

            var propertyName = Name;
            // Example: implementing N.IFoo with Name Bar defines N.IFoo.Bar.
            if (InterfaceImplType != null)
                propertyName = "{0}.{1}".FormatWith(InterfaceImplType.FullName, Name);

            var result = typeBuilder.DefineProperty(
                propertyName,
                PropertyAttributes.None,
                PropertyType,
                indexParameters);
            
            if (CanRead)
            {
                // The getter takes only the index parameters, in their given order.
                if (IndexParams.Length > 0)
                    Getter.WithParameters(IndexParams);

                MethodBuilder getBuilder = typeBuilder.Define(Getter);
                result.SetGetMethod(getBuilder);
            }

            // Accessors are defined only when enabled, so a property with both flags false gets
            // neither a get nor a set method.
            if (CanWrite)
            {
                // Example: index parameter i of type int with property type string gives a setter
                // taking (int i, string value).
                if (IndexParams.Length > 0)                
                    Setter.WithParameters(IndexParams.Concat(
                            new[] {
                                new Parameter("value").
                                OfType(PropertyType) }
                            ).ToArray()
                    );

                MethodBuilder setBuilder = typeBuilder.Define(Setter);
                result.SetSetMethod(setBuilder);
            }


            return result;
        }

        #endregion Building
    }
}

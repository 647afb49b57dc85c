using System;
using System.Reflection;
using System.Reflection.Emit;

using SolmeTix.Utils;



namespace SolmeTix.Proxy.Helpers
{
    /// <summary>
    /// Fluent description of a parameter to emit. Every configuring method returns this so calls
    /// can be chained.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// Returns the method parameter name.
        /// </summary>
        protected string Name { get; set; }
        /// <summary>
        /// Returns the method parameter type.
        /// </summary>
        protected internal Type ParameterType { get; set; }
        /// <summary>
        /// Returns the method parameter attributes.
        /// </summary>
        protected ParameterAttributes Attributes { get; set; }

        /// <summary>
        /// Defaults to an input parameter of type object.
        /// </summary>
        public Parameter(string name)
        {
            Name = name;
            Attributes = ParameterAttributes.In;
            ParameterType = typeof(object);
        }

        /// <summary>
        /// Defines the method parameter type.
        /// </summary>
        /// <param name="parameterType">The method parameter type.</param>
        public Parameter OfType(Type parameterType)
        {
            Guard.Null(() => parameterType);
            // void cannot be the type of a parameter.
            Guard.If(parameterType == typeof(void), () => parameterType);
            ParameterType = parameterType;
            return this;
        }
        /// <summary>
        /// Defines the method parameter type.
        /// </summary>
        /// <typeparam name="T">The method parameter type.</typeparam>
        public Parameter OfType<T>() { return OfType(typeof(T)); }
        /// <summary>
        /// Defines the method parameter attributes as Input.
        /// </summary>
        public Parameter Input()
        {
            // Out is removed before In is added, so In and Out are never both set. The last of
            // Input() and Output() wins.
            Attributes = Attributes.Remove(ParameterAttributes.Out).Add(ParameterAttributes.In);
            return this;
        }
        /// <summary>
        /// Defines the method parameter Output.
        /// </summary>
        public Parameter Output()
        {
            Attributes = Attributes.Remove(ParameterAttributes.In).Add(ParameterAttributes.Out);
            return this;
        }
        /// <summary>
        /// Defines the method parameter Input if the condition is true (unchanged otherwise).
        /// </summary>
        public Parameter InputIf(bool condition)
        {
            return condition ? Input() : this;
        }
        /// <summary>
        /// Defines the method parameter Output if the condition is true (unchanged otherwise).
        /// </summary>
        public Parameter OutputIf(bool condition)
        {
            return condition ? Output() : this;
        }

        /// <summary>
        /// Requires a method and a non-negative position.
        /// </summary>
        public ParameterBuilder Define(MethodBuilder method, int position)
        {
            Guard.Null(() => method);
            Guard.If(position < 0, () => position);
            // DefineParameter positions are 1-based: the first argument is position 1, and
            // position 0 describes the return value.
            return method.DefineParameter(position, Attributes, Name);
        }
        public ParameterBuilder Define(ConstructorBuilder method, int position)
        {
            Guard.Null(() => method);
            Guard.If(position < 0, () => position);
            return method.DefineParameter(position, Attributes, Name);
        }
    }
}

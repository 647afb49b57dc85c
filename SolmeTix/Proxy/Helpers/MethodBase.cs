/*
 * Base for emitted-method descriptions: it holds the MethodAttributes, the parameter list and a
 * body generator. Each fluent call returns the concrete builder type T, so chains keep their type.
 * The visibility setters override hooks of MemberBase, and each clears the access flags before
 * setting one. Subclasses read ParametersTypes and call DefineParameters and GenerateBody when
 * they define the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Helpers
{
    public class MethodBase<T> : MemberBase<T> where T : MethodBase<T>
    {
        /// <summary>
        /// A shared empty array and a no-op generator serve as defaults; a method with no WithBody
        /// call gets a body that emits nothing.
        /// </summary>
        protected static Parameter[] emptyParameters = new Parameter[0];
        protected static Action<ILGenerator> defaultGenerator = il => { };

        protected MethodAttributes Attributes { get; set; }
        protected Parameter[] Parameters { get; set; }
        protected Action<ILGenerator> GenerateBody { get; set; }

        public MethodBase(string name)
            : base(name)
        {
            // New methods start private and hide by name and signature.
            Attributes = MethodAttributes.Private | MethodAttributes.HideBySig;
            Parameters = emptyParameters;
            GenerateBody = defaultGenerator;
        }


        /// <summary>
        /// Removes all six access flags so exactly one can be added afterwards.
        /// </summary>
        protected void ClearVisibility()
        {
            Attributes = Attributes
               .Remove(MethodAttributes.Public)
               .Remove(MethodAttributes.Private)
               .Remove(MethodAttributes.Family)
               .Remove(MethodAttributes.Assembly)
               .Remove(MethodAttributes.FamANDAssem)
               .Remove(MethodAttributes.FamORAssem);
        }

        protected override void SetStatic()
        {
            // A static method drops every virtual-dispatch flag before Static is set.
            Attributes = Attributes
                 .Remove(MethodAttributes.Abstract)
                 .Remove(MethodAttributes.Virtual)
                 .Remove(MethodAttributes.Final)
                 .Remove(MethodAttributes.VtableLayoutMask)
                 .Remove(MethodAttributes.VtableLayoutMask)
                 .Remove(MethodAttributes.PrivateScope)
                 .Add(MethodAttributes.Static);
        }

        protected override void SetPublic()
        {
            ClearVisibility();
            Attributes = Attributes.Add(MethodAttributes.Public);
        }
        protected override void SetPrivate()
        {
            ClearVisibility();
            Attributes = Attributes.Add(MethodAttributes.Private);
        }

        protected override void SetProtected()
        {
            // Protected on an already internal method becomes protected-or-internal (FamORAssem).
            bool assembly = Attributes.Contains(MethodAttributes.Assembly);
            ClearVisibility();
            if (assembly)
                Attributes = Attributes.Add(MethodAttributes.FamORAssem);
            else
                Attributes = Attributes.Add(MethodAttributes.Family);
        }
        protected override void SetInternal()
        {
            // Example: a protected (Family) method made internal becomes FamORAssem, that is
            // protected internal; a private one becomes Assembly.
            MethodAttributes access = Attributes & MethodAttributes.MemberAccessMask;
            bool family = access == MethodAttributes.Family || access == MethodAttributes.FamORAssem;
            ClearVisibility();
            if (family)
                Attributes = Attributes.Add(MethodAttributes.FamORAssem);
            else
                Attributes = Attributes.Add(MethodAttributes.Assembly);
        }

        public T WithParameters(params Parameter[] parameters)
        {
            Parameters = parameters;
            return (T)this;
        }

        public T WithParameters(params Type[] parametersTypes)
        {
            int index = 0;
            // Parameters are named "0", "1" and so on by position; ToArray runs the Select once,
            // so the counter advances exactly once per parameter, in order.
            Parameters = parametersTypes.Select(paramType => new Parameter((index++).ToString()).OfType(paramType)).ToArray();
            return (T)this;
        }

        public T WithBody(Action<ILGenerator> generateBody)
        {
            // Guard rejects null, so GenerateBody is never null.
            Guard.Null(() => generateBody);

            GenerateBody = generateBody;
            return (T)this;
        }

        protected Type[] ParametersTypes
        {
            get
            {
                // Builds a new array on each read, in the same order as Parameters.
                var parameterTypes = new List<Type>();
                Parameters.ForEach(p => parameterTypes.Add(p.ParameterType));
                return parameterTypes.ToArray();
            }
        }

        protected void DefineParameters(Action<Parameter, int> build)
        {
            // Parameter positions start at 1 for both instance and static methods because
            // position 0 is the return value.
            int index = 1;
            Parameters.ForEach(p => build(p, index++));
        }
    }
}

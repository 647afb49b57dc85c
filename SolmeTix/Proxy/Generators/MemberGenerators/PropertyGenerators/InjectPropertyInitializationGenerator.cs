/*
 * Adds IL to the abstract proxy's dictionary constructor that initialises a property's storage
 * field. The value comes from the dictionary entry named after the property or, failing that, from
 * the property's DefaultValueAttribute. The snippets for all properties are appended one after
 * another, so they share local 0, a count of dictionary entries already used, and local 1, the out
 * slot for TryGet. The constructor's ret is emitted afterwards by the members generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
    public class InjectPropertyInitializationGenerator : BasePropertyGenerator
    {
        static MethodInfo _typeGetTypeFromHandleMethod = typeof(Type).GetMethod("GetTypeFromHandle");

        protected override GenerationStage GenerationStage
        {
            get { return GenerationStage.AbstractProxy; }
        }

        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(CorePropertyForImplementedPropertyGenerator);
                yield return typeof(CorePropertyForNonImplementedPropertyGenerator);
                yield return typeof(CorePropertyForNonImplementedCalculatedPropertyGenerator);
            }
        }

        public override bool CanBuild(PropertyInfo property, IPropertyGenerationInfo info)
        {
            if (!base.CanBuild(property, info))
                return false;

            // Only properties with a storage field have anything to initialise.
            return info.StorageField != null;
        }

        public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
        {
            var ctorIL = info.ProxyGenerationInfo.DictionaryCtor.GetILGenerator();

            var dictCountIsZero = ctorIL.DefineLabel();
            // A null dictionary goes straight to the default-value path.
            ctorIL.Emit(OpCodes.Ldarg_1);
            ctorIL.Emit(OpCodes.Brfalse_S, dictCountIsZero);

            // Once as many entries have been used as the dictionary holds, the lookup is skipped.
            // For example, with 2 entries, after two properties have matched, local 0 is 2, so
            // later properties fall to their defaults.
            ctorIL.Emit(OpCodes.Ldloc_0);
            ctorIL.Emit(OpCodes.Ldarg_1);
            ctorIL.Emit(OpCodes.Callvirt, ProxyGenerationInfo.DictionaryCount);
            ctorIL.Emit(OpCodes.Bge_S, dictCountIsZero);

            ctorIL.Emit(OpCodes.Ldarg_1);
            ctorIL.Emit(OpCodes.Ldstr, property.Name);
            // Local 1 receives the found value as the out argument.
            ctorIL.Emit(OpCodes.Ldloca_S, (byte)1);
            ctorIL.Emit(OpCodes.Callvirt, ProxyGenerationInfo.DictionaryTryGet);
            ctorIL.Emit(OpCodes.Brfalse_S, dictCountIsZero);

            ctorIL.Emit(OpCodes.Ldarg_0);
            ctorIL.Emit(OpCodes.Ldloc_1);

            // The looked-up value is an object, so value types are unboxed and references are
            // cast; a value of the wrong type throws InvalidCastException during construction.
            ctorIL.Emit(property.PropertyType.IsValueType ? OpCodes.Unbox_Any : OpCodes.Castclass, property.PropertyType);
            ctorIL.Emit(OpCodes.Stfld, info.StorageField);

            // Counts the entry as used.
            ctorIL.Emit(OpCodes.Ldloc_0);
            ctorIL.Emit(OpCodes.Ldc_I4_1);
            ctorIL.Emit(OpCodes.Add);
            ctorIL.Emit(OpCodes.Stloc_0);

            var dvAttrs = property.GetCustomAttributes(typeof(DefaultValueAttribute), false);
            var processWithAttribute = ctorIL.DefineLabel();

            // After a successful assignment, jumps over the default-value code so the dictionary
            // value is not overwritten.
            if (dvAttrs.Length > 0)
                ctorIL.Emit(OpCodes.Br_S, processWithAttribute);

            // Every skip branch lands here; without a DefaultValueAttribute the field keeps its
            // zero-initialised value.
            ctorIL.MarkLabel(dictCountIsZero);

            if (dvAttrs.Length > 0)
            {
                ctorIL.Emit(OpCodes.Ldarg_0);

                var dvAttr = (DefaultValueAttribute)dvAttrs[0];
                LoadValue(ctorIL, dvAttr.Value);

                ctorIL.Emit(OpCodes.Stfld, info.StorageField);

                ctorIL.MarkLabel(processWithAttribute);
            }
        }

        /// <summary>
        /// Pushes a constant for value onto the IL stack. Enums load as their underlying integer,
        /// Type values load via ldtoken and GetTypeFromHandle, and types not handled below push
        /// null.
        /// </summary>
        static void LoadValue(ILGenerator generator, object value)
        {
            if (value == null)
            {
                generator.Emit(OpCodes.Ldnull);
                return;
            }

            var type = value.GetType();
            object actual = value;

            if (type.IsEnum)
            {
                actual = Convert.ChangeType(value, Enum.GetUnderlyingType(type), null);
                type = actual.GetType();
            }

            // Special case for strings
            if (type == typeof(string))
            {
                generator.Emit(OpCodes.Ldstr, (string)actual);
                return;
            }

            // Or types
            if (typeof(Type).IsAssignableFrom(type))
            {
                generator.Emit(OpCodes.Ldtoken, (Type)actual);
                generator.EmitCall(OpCodes.Call, _typeGetTypeFromHandleMethod, null);
                return;
            }

            if (type == typeof(Byte) || type == typeof(Char) || type == typeof(Boolean)
                || type == typeof(SByte) || type == typeof(Int16) || type == typeof(UInt16)
                || type == typeof(Int32))
            {
                // Small integral types, char and bool all fit ldc.i4 after conversion; true
                // becomes 1 and 'A' becomes 65.
                generator.Emit(OpCodes.Ldc_I4, (int)Convert.ChangeType(actual, typeof(Int32), CultureInfo.InvariantCulture));
                return;
            }

            if (type == typeof(UInt32))
            {
                // Reinterprets the bits: uint 4294967295 loads as -1, which has the same 32 bits.
                generator.Emit(OpCodes.Ldc_I4, (int)(UInt32)actual);
                return;
            }

            if (type == typeof(Int64))
            {
                generator.Emit(OpCodes.Ldc_I8, (Int64)actual);
                return;
            }

            if (type == typeof(UInt64))
            {
                // Uses the same bit reinterpretation to load a ulong with ldc.i8.
                generator.Emit(OpCodes.Ldc_I8, (long)(UInt64)actual);
                return;
            }

            if (type == typeof(Single))
            {
                generator.Emit(OpCodes.Ldc_R4, (Single)actual);
                return;
            }

            if (type == typeof(Double))
            {
                generator.Emit(OpCodes.Ldc_R8, (Double)actual);
                return;
            }

            // Don't know how to handle default value
            generator.Emit(OpCodes.Ldnull);
        }
    }
}

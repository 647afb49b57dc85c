/*
 * A fluent description of a field for TypeBuilder. It starts private and of type object. Each
 * visibility setter replaces the access level, and Define creates the field from the collected
 * name, type and attributes. Combining protected and internal, in either order, yields FamORAssem.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Helpers {
    public class Field : MemberBase<Field> {
        protected FieldAttributes Attributes { get; set; }

        protected Type Type { get; set; }

        public Field(string fieldName)
            : base(fieldName) {
            Attributes = FieldAttributes.Private;
            Type = typeof(object);
        }

        /// <summary>
        /// Access levels are numbers inside FieldAccessMask, not independent flags (Private is 1,
        /// Public is 6), so the previous level is cleared before another is added.
        /// </summary>
        private void ClearVisibility() {
            Attributes =
                Attributes
                    .Remove(FieldAttributes.Public)
                    .Remove(FieldAttributes.Private)
                    .Remove(FieldAttributes.Family)
                    .Remove(FieldAttributes.Assembly)
                    .Remove(FieldAttributes.FamANDAssem)
                    .Remove(FieldAttributes.FamORAssem);
        }

        protected override void SetStatic() {
            Attributes = Attributes.Add(FieldAttributes.Static);
        }

        protected override void SetPublic() {
            ClearVisibility();
            Attributes = Attributes.Add(FieldAttributes.Public);
        }

        protected override void SetPrivate() {
            ClearVisibility();
            Attributes = Attributes.Add(FieldAttributes.Private);
        }

        protected override void SetProtected() {
            bool wasInternal = Attributes.Contains(FieldAttributes.Assembly);
            ClearVisibility();
            if (wasInternal) {
                // Set both internal + protected when member is define as internal and becomes protected
                Attributes = Attributes.Add(FieldAttributes.FamORAssem);
            }
            else {
                Attributes = Attributes.Add(FieldAttributes.Family);
            }
        }

        protected override void SetInternal() {
            // Masking with FieldAccessMask compares the exact access level, Family (4) or
            // FamORAssem (5), and not individual bits.
            FieldAttributes access = Attributes & FieldAttributes.FieldAccessMask;
            bool wasProtected = access == FieldAttributes.Family || access == FieldAttributes.FamORAssem;
            ClearVisibility();
            if (wasProtected) {
                // both internal + protected is equal to protected internal
                Attributes = Attributes.Add(FieldAttributes.FamORAssem);
            }
            else {
                // non-public
                Attributes = Attributes.Add(FieldAttributes.Assembly);
            }
        }

        public Field OfType(Type fieldType) {
            Guard.Null(() => fieldType);
            // void is rejected as a field type.
            Guard.If(fieldType == typeof(void), () => fieldType);
            Type = fieldType;
            return this;
        }

        public Field OfType<T>() {
            return OfType(typeof(T));
        }

        public FieldBuilder Define(TypeBuilder typeBuilder) {
            // Without the Static flag the field is an instance field; SetStatic adds the flag
            // without touching visibility.
            return typeBuilder.DefineField(Name, Type, Attributes);
        }
    }
}

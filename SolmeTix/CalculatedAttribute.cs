/*
 * Marks a property; IsReadonlyConvention maps its presence to a read-only member.
 */
using System;

namespace SolmeTix {
    [AttributeUsage(AttributeTargets.Property)]
    public class CalculatedAttribute : Attribute {
        public CalculatedAttribute() {
        }
    }
}

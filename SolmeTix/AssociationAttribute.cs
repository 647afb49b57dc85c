/*
 * Gives a property an association name. Only one such attribute is allowed per property, and
 * overrides inherit it.
 */
using System;

namespace SolmeTix
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class AssociationAttribute : Attribute
    {

        public string AssociationName { get; set; }

        public AssociationAttribute() : this(string.Empty)
        {

        }

        public AssociationAttribute(string associationName)
        {
            AssociationName = associationName;
        }
    }
}

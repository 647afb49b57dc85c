/*
 * Marker attribute for properties, at most one per property, also inherited by overriding
 * properties.
 */
using System;

namespace SolmeTix
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class AggregatedAttribute : Attribute
    {
        public AggregatedAttribute()
        {
        }
    }
}

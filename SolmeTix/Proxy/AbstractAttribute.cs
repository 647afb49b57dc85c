/*
 * Marker attribute with no members, applicable to interfaces and classes.
 */
using System;

namespace SolmeTix.Proxy
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public sealed class AbstractAttribute : Attribute
    {
    }
}

using System;


namespace SolmeTix
{
    /// <summary>
    /// Specifies that, the type is considered as a "entity" type,
    /// which has some unique identifiers which, means, two entities,
    /// considered to be logically equal, if their identifiers are equal.
    /// Example: VIN is unique for cars,
    /// all pairs (CAR1, CAR2), where CAR1.VIN == CAR2.VIN should be considered as equal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    public class EntityAttribute : Attribute
    {

    }
}

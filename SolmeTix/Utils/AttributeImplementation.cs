/*
 * Attribute declaration flags; NotInherited (13 = 1|4|8) is every flag but Inherited, All (15) all
 * four.
 */
using System;

namespace SolmeTix.Utils
{
    /// <summary>
    /// Способы объявления атрибутов.
    /// </summary>
    [Flags]
    public enum AttributeImplementation
    {
        None = 0,
        SelfAttributes = 1,
        Inherited = 2,
        BaseAbstract = 4,
        InterfaceDeclared = 8,
        NotInherited = 13,
        All = 15
    }
}

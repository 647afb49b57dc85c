/*
 * Declares lookup of a runtime type for TYPE within a context string.
 */
using System;

namespace System
{
    public interface ITypeProvider
    {
        Type GetRealType<TYPE>(string context);
    }
}

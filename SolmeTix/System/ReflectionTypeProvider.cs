using System;

namespace System
{
  /// <summary>
  /// Reflection type provider.
  /// </summary>
  public class ReflectionTypeProvider : ITypeProvider
  {
    /// <summary>
    /// Returns a type by type identity.
    /// </summary>
    /// <param name="context">Type context to use?</param>
    /// <typeparam name="TYPE">Type to resolve.</typeparam>
    /// <returns>Type.</returns>
    public Type GetRealType<TYPE>( string context )
    {
      // The context is ignored; the result is always the compile-time TYPE.
      return typeof(TYPE);
    }
  }
}

/*
 * Contract through which a proxy object exposes its base type.
 */
using System;

namespace SolmeTix.Aspects
{
    public interface IProxy
    {
        Type GetBaseType();
    }
}

/*
 * Data store parameter that carries a callback receiving an ISession.
 */
using System;

namespace SolmeTix.Entities.Mappings
{
    public sealed class InitializerDataStoreParam : DataStoreParameter
    {
        public Action<ISession> Initialize { get; set; }
    }
}

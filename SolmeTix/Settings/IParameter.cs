/*
 * Entity-marked settings parameter. It holds a name and value as strings, tied to a user Guid,
 * with a read-only Guid Id.
 */
using SolmeTix.Entities;
using System;

namespace SolmeTix.Settings
{
    [Entity]
    public interface IParameter
    {
        Guid Id { get; }
        Guid UserId { get; set; }
        string ParameterName { get; set; }
        string ParameterValue { get; set; }
    }
}

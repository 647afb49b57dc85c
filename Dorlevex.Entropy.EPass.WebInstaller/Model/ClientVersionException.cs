/*
 * Exception type that only passes a message and an inner exception on to its base.
 */
using System;

namespace Dorlevex.Entropy.EPass.WebInstaller.Model
{
    public class ClientVersionException : Exception
    {
        public ClientVersionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

/*
 * Exception type for the commands namespace with the four usual constructors; the Serializable
 * attribute together with the protected SerializationInfo constructor lets instances pass through
 * runtime serialization.
 */
using System;
using System.Runtime.Serialization;

namespace SolmeTix.Commands
{
    [Serializable]
    public class TransactionAbsentException : Exception
    {
        public TransactionAbsentException()
        {
        }

        public TransactionAbsentException(string message)
            : base(message)
        {
        }

        public TransactionAbsentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TransactionAbsentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

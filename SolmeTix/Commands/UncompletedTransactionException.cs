/*
 * Exception that carries a message and an optional inner exception. The protected constructor lets
 * the [Serializable] type be rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace SolmeTix.Commands
{
    [Serializable]
    public class UncompletedTransactionException : Exception
    {
        public UncompletedTransactionException()
        {
        }

        public UncompletedTransactionException(string message) : base(message)
        {
        }

        public UncompletedTransactionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected UncompletedTransactionException(SerializationInfo info, StreamingContext context) : base(info, context)
        { 
        }
    }
}

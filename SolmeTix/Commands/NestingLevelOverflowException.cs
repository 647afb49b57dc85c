/*
 * Signals that pushing another nesting level would go past the maximum depth.
 */
using System;
using System.Runtime.Serialization;

namespace SolmeTix.Commands
{
    [Serializable]
    public class NestingLevelOverflowException : Exception
    {
        /// <summary>
        /// Builds the message from the maximum level; the protected constructor below supports
        /// deserialization of this Serializable type.
        /// </summary>
        public NestingLevelOverflowException(int MaxNestedLevel) : this("Nested level overflow. Max nested level is {0}".FormatWith(MaxNestedLevel)) {}
        public NestingLevelOverflowException(string message) : base(message) {}
        public NestingLevelOverflowException(string message, Exception innerException) : base(message, innerException) {}
        protected NestingLevelOverflowException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}

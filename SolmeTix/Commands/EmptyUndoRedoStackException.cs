/*
 * Exception type with the conventional four constructors. [Serializable] together with the
 * protected SerializationInfo constructor lets runtime serialization rebuild instances by passing
 * the data to Exception.
 */
using System;

using System.Runtime.Serialization;

namespace SolmeTix.Commands
{
    [Serializable]
    public class EmptyUndoRedoStackException :
        Exception
    {
        public EmptyUndoRedoStackException()
        {
        }
        public EmptyUndoRedoStackException(string message)
            : base(message)
        {
        }
        public EmptyUndoRedoStackException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        protected EmptyUndoRedoStackException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

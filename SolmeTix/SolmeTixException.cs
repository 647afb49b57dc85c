using System;
using System.Runtime.Serialization;

namespace SolmeTix
{
    /// <summary>
    /// Base exception for the framework. Serializable, with the serialization constructor, so it
    /// can cross AppDomain or remoting boundaries.
    /// </summary>
    [Serializable]
    public class SolmeTixException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SolmeTixException"/> class.
        /// </summary>
        public SolmeTixException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolmeTixException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public SolmeTixException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolmeTixException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception.</param>
        public SolmeTixException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolmeTixException"/> class.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        protected SolmeTixException(SerializationInfo info, StreamingContext context)
            :base(info, context)
        {
        }
    }
}

using System;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Exceptions
{
    /// <summary>
    /// Represents a exception that occurs when the response is null.
    /// </summary>
    public class NullResponseException : EddWrapperXPSerializationException
    {
        /// <summary>Initializes a new instance of the <see cref="NullResponseException" /> class.</summary>
        public NullResponseException() : base() { }

        /// <summary>Initializes a new instance of the <see cref="NullResponseException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        public NullResponseException(string message) : base(message) { }

        /// <summary>Initializes a new instance of the <see cref="NullResponseException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the 
        /// <paramref name="innerException" /> parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the 
        /// inner exception.
        /// </param>
        public NullResponseException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}

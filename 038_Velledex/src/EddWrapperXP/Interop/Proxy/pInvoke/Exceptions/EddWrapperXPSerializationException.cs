using System;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Exceptions
{
    /// <summary>
    /// Represents a exception  that occurs when a request is serialized
    /// or when a response is deserialized.
    /// </summary>
    public class EddWrapperXPSerializationException : EddWrapperXPException
    {
        /// <summary>Initializes a new instance of the <see cref="EddWrapperXPSerializationException" /> class.</summary>
        public EddWrapperXPSerializationException() : base() { }

        /// <summary>Initializes a new instance of the <see cref="EddWrapperXPSerializationException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        public EddWrapperXPSerializationException(string message) : base(message) { }

        /// <summary>Initializes a new instance of the <see cref="EddWrapperXPSerializationException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the 
        /// <paramref name="innerException" /> parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the 
        /// inner exception.
        /// </param>
        public EddWrapperXPSerializationException(string message, Exception innerException) 
            : base(message, innerException) { }
    }
}

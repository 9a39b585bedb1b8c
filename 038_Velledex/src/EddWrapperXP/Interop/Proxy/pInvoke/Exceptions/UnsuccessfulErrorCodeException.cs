using System;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Exceptions
{
    /// <summary>
    /// Represents a exception  that occurs when a response has an unsuccessful error code.
    /// </summary>
    public class UnsuccessfulErrorCodeException : EddWrapperXPSerializationException
    {
        /// <summary>Initializes a new instance of the <see cref="UnsuccessfulErrorCodeException" /> class.</summary>
        public UnsuccessfulErrorCodeException() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsuccessfulErrorCodeException" /> class with the specified error code.
        /// </summary>
        /// <param name="errorCode">The error code to specify.</param>
        public UnsuccessfulErrorCodeException(int errorCode)
            : base(errorCode != 0
                ? $"Received error code value of: {errorCode} indicates a problem." +
                    $"\n Operation failed."
                : null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UnsuccessfulErrorCodeException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        public UnsuccessfulErrorCodeException(string message) : base(message) { }

        /// <summary>Initializes a new instance of the <see cref="UnsuccessfulErrorCodeException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the 
        /// <paramref name="innerException" /> parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the 
        /// inner exception.
        /// </param>
        public UnsuccessfulErrorCodeException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}

using System;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Exceptions
{
    /// <summary>
    /// Represents a exception that occurs when a response has an unsuccessful error type.
    /// </summary>
    public class UnsuccessfulErrorTypeException : EddWrapperXPSerializationException
    {
        /// <summary>Initializes a new instance of the <see cref="UnsuccessfulErrorTypeException" /> class.</summary>
        public UnsuccessfulErrorTypeException() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsuccessfulErrorTypeException" /> class with the specified error type.
        /// </summary>
        /// <param name="errorType">The error type to specify.</param>
        public UnsuccessfulErrorTypeException(Velledex.CCS.Configuration.EddWrapper.Interop.ErrorType errorType)
            : base(errorType != default(Velledex.CCS.Configuration.EddWrapper.Interop.ErrorType)
                ? $"Received response error type of: {errorType} indicates a problem." +
                    $"\n Operation failed."
                : null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UnsuccessfulErrorTypeException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        public UnsuccessfulErrorTypeException(string message) : base(message) { }

        /// <summary>Initializes a new instance of the <see cref="UnsuccessfulErrorTypeException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the 
        /// <paramref name="innerException" /> parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the 
        /// inner exception.
        /// </param>
        public UnsuccessfulErrorTypeException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}

using System;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Exceptions
{
    /// <summary>
    /// Represents errors that occur while a request is being handled
    /// or while a response is being sent.
    /// </summary>
    public class EddWrapperXPException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="EddWrapperXPException" /> class.</summary>
        public EddWrapperXPException() : base() { }

        /// <summary>Initializes a new instance of the <see cref="EddWrapperXPException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        public EddWrapperXPException(string message) : base(message) { }

        /// <summary>Initializes a new instance of the <see cref="EddWrapperXPException" /> class.</summary>
        /// <param name="message">The message to attach to this exception.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the 
        /// <paramref name="innerException" /> parameter is not a null reference, 
        /// the current exception is raised in a catch block that handles the 
        /// inner exception.
        /// </param>
        public EddWrapperXPException(string message, Exception innerException) 
            : base(message, innerException) { }
    }
}

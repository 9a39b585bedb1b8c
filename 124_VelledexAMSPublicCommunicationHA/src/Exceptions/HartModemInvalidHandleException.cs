using System;
using System.Runtime.Serialization;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions
{
    /// <summary>
    /// Represents a exception thrown where a member in AS expects a valid HART modem file handle.
    /// </summary>
    [Serializable]
    public class HartModemInvalidHandleException : Exception
    {
        /// <summary>
        /// Instantiates a new instance of <see cref="HartModemInvalidHandleException" />.
        /// </summary>
        public HartModemInvalidHandleException() { }

        /// <summary>
        /// Open throws this with the Win32 error message when the modem handle can't be created.
        /// The other AmsHartModem members throw it when the handle is invalid.
        /// </summary>
        public HartModemInvalidHandleException(string message) : base(message) { }
        public HartModemInvalidHandleException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Serialization constructor, needed so the [Serializable] exception can be rebuilt after
        /// crossing a serialization boundary.
        /// </summary>
        protected HartModemInvalidHandleException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

using System;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions
{
    /// <summary>
    /// Thrown when a modem operation is given an empty buffer or count; the message holds the reason.
    /// </summary>
    public class InvalidParameterException : Exception
    {
        public InvalidParameterException(string message) : base(message) { }
    }
}

using System;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions
{
    /// <summary>
    /// Thrown when a read from the modem fails; the message holds the reason.
    /// </summary>
    public class ReadException : Exception
    {
        public ReadException(string message) : base(message) { }
    }
}

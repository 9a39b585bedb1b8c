using System;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions
{
    /// <summary>
    /// Thrown when the modem's function driver can't be found or opened; the message holds the reason.
    /// </summary>
    public class AmsHartModemDriverException : Exception
    {
        public AmsHartModemDriverException(string message) : base(message) { }
    }
}

using System;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions
{
    /// <summary>
    /// Thrown when the modem refuses the protocol settings; the message holds the reason.
    /// </summary>
    public class SetProtocolException : Exception
    {
        public SetProtocolException(string message) : base(message) { }
    }
}

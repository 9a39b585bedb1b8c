using System;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions
{
    /// <summary>
    /// Thrown when a write to the modem does not complete; the message holds the reason.
    /// </summary>
    public class GetOverLappedResultException : Exception
    {
        public GetOverLappedResultException(string message) : base(message) { }
    }
}

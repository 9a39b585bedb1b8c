using System;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions
{
    /// <summary>
    /// Thrown by Connect when no modem configuration has been given yet.
    /// </summary>
    public class NullConfigurationException : Exception
    {
        public NullConfigurationException(string message, Exception innerException) : base(message, innerException) { }
    }
}

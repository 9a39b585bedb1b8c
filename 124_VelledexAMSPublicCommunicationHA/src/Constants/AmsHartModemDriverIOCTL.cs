using System;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants
{
    /// <summary>
    /// MAX_PACKET_SIZE in HART below also sizes the receive buffer that AmsHartModem allocates.
    /// </summary>
    internal static class AmsHartModemDriverIOCTL
    {
        /// <summary>
        /// GUID For Device interface.
        /// </summary>
        public static readonly Guid HartDeviceObjectGuid = new Guid("76F2EE18-E6E6-437e-A495-DDAD2DA743EA");
    }

    /// <summary>
    /// Cosntants of relevance to AmsHartModemDriver.
    /// </summary>
    public static class HART
    {
        /// <summary>
        /// Maximum number of bytes in a hart frame.
        /// </summary>
        public static readonly int MAX_PACKET_SIZE = 284;
    }

}

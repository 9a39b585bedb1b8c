/*
 * Holds five HART modem settings as 16-bit values; the controller's ApplyConfiguration casts to
 * this class and copies BaudRate, MasterType, RetryCount and PreambleCount into the modem.
 */
#region Includes

using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;

#endregion

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    public class AMSHartConfig : IHartModemConfig
    {
        #region Public Methods

        public ushort Mode { get; set; }
        public ushort MasterType { get; set; }
        public ushort BaudRate { get; set; }
        public ushort RetryCount { get; set; }
        public ushort PreambleCount { get; set; }

        #endregion
    }
}

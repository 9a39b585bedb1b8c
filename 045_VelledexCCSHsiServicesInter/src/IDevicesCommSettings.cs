using Velledex.CCS.Common.Data;

namespace Velledex.CCS.HsiServices.Interfaces
{
    /// <summary>
    /// Interface for Comm settings Task
    /// </summary>
    public interface IDevicesCommSettings
    {
        /// <summary>
        /// Gets communication settings for given Device
        /// 
        ///   Device                 HsiModem
        /// ---------                -----------
        /// Modem/Gateway            AnyHart
        /// Adapter(ISA/WCI)         AnyWireless
        /// Field Device             NA
        /// Other(Legacy)            Rs232
        /// </summary>
        /// <param name="device">device Id</param>
        /// <returns>comm settings</returns>
        CommSettingsResult GetCommSetting(SystemId device);
    }
}

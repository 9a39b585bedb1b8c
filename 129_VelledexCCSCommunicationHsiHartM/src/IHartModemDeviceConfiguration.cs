using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces
{
    /// <summary>
    /// Class stores configuration settings for a device
    /// </summary>
	public interface IHartModemDeviceConfiguration
	{
        /// <summary>
        /// Primary or secondary master
        /// </summary>
        MasterType MasterType { get; set; }
        
        /// <summary>
        /// Communication speed
        /// </summary>
        BaudRate BaudRate { get; set; }

        /// <summary>
        /// Retry count
        /// </summary>
        uint RetryCount { get; set; }
    }
}

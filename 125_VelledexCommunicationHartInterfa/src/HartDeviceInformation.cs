/*
 * Pairs a device's information with the unsigned polling address it answered at, and is the
 * element type of the device lists in polling results.
 */
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public class HartDeviceInformation
    {
        public DeviceInformation DeviceInformation { get; set; }
        /// <summary>
        /// This is unsigned, while HartActivity holds its polling address as a signed int, so
        /// moving a value between them needs a cast.
        /// </summary>
        public uint PollingAddress { get; set; }

        public HartDeviceInformation(DeviceInformation deviceInformation, uint pollingAddress)
        {
            DeviceInformation = deviceInformation;
            PollingAddress = pollingAddress;
        }
    }
}

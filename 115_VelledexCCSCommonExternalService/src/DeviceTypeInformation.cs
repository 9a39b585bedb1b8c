namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Type information of a device as the host knows it.
    /// </summary>
    public class DeviceTypeInformation
    {
        public DeviceTypeInformation(uint manufacturerId)
        {
            ManufacturerId = manufacturerId;
        }

        /// <summary>
        /// The manufacturer identification code of the device (the HART request filter of 037 lets only 0x1A through).
        /// </summary>
        public uint ManufacturerId { get; private set; }
    }
}

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Abstraction of device informations
    /// </summary>
    public abstract class DeviceInformation
    {
        /// <summary>
        /// Gets or sets the manufacturer Number
        /// </summary>
        public uint ManufacturerCode { get; set; }

        /// <summary>
        /// Gets or sets the device type
        /// </summary>
        public uint DeviceTypeCode { get; set; }
    }
}

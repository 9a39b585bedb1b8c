namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Encapsulation of all informations needed to identify FF Devices
    /// </summary>
    public class FfDeviceInformation : DeviceInformation
    {
        /// <summary>
        /// Gets or sets the device revision number
        /// </summary>
        public byte DeviceRevision { get; set; }

        /// <summary>
        /// Gets or sets the ident number
        /// </summary>
        public string DeviceId { get; set; }
        
        /// <summary>
        /// Object initialization method.
        /// </summary>
        /// <param name="manufacturerId">Manufacturer number</param>
        /// <param name="deviceType">Device type</param>
        /// <param name="deviceRev">Device version</param>
        /// <param name="deviceId">Ident number</param>
        public FfDeviceInformation(uint manufacturerId, uint deviceType, byte deviceRev, string deviceId)
        {
            // No value is range-checked or validated; a null deviceId is stored as is.
            ManufacturerCode = manufacturerId;
            DeviceTypeCode = deviceType;
            DeviceRevision = deviceRev;
            // DeviceId is settable, so identification can change after construction.
            DeviceId = deviceId;
        }        
    }
}

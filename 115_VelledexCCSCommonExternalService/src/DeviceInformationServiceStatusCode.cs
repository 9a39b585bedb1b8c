namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    public enum DeviceInformationServiceStatusCode
    {
        /// <summary>
        /// Zero is the default enum value, so an uninitialised code reads as Success.
        /// </summary>
        Success = 0,

        /// <summary>
        /// The system ID does not reference a valid path to a device.
        /// </summary>
        NoPath = 1,
    }
}

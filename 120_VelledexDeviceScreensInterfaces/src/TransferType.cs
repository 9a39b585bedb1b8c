namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Transfer Type
    /// </summary>
    public enum TransferType
    {
        /// <summary>
        /// Download
        /// </summary>
        Download,

        /// <summary>
        /// Upload
        /// </summary>
        Upload
    }
}

namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Transfer State
    /// </summary>
    public enum TransferState
    {
        /// <summary>
        /// Transfer in Progress
        /// </summary>
        InProgress,

        /// <summary>
        /// Transfer complete
        /// </summary>
        Complete,

        /// <summary>
        /// Transfer failed
        /// </summary>
        Failed
    }
}

namespace Velledex.CCS.InformationModel.Implementation
{
    /// <summary>
    /// Represents the states a device node can be in.
    /// </summary>
    public enum DeviceNodeState
    {
        /// <summary>
        /// The device node is in its ordinary state.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// The device node is in direct access.
        /// </summary>
        DirectAccess = 1,

        /// <summary>
        /// The device is being deleted.
        /// </summary>
        DeletingDevice = 2
    }
}

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This only signals that new data exists. The receiver has to read the data itself.
    /// </summary>
    public interface IDataPointUpdatedNotifcationCallback
    {
        /// <summary>
        /// Notification call back when a grid has fresh data to be read
        /// </summary>
        void NotifyDataPointUpdated();
    }
}

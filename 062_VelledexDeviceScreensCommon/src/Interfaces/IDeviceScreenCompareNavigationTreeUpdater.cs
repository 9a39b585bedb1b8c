namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// To notify Compare Navigation Tree Update.
    /// </summary>
    public interface IDeviceScreenCompareNavigationTreeUpdater
    {
        /// <summary>
        /// Refresh the compare navigation tree.
        /// </summary>
        void RefreshCompareNavigationTree();
    }
}

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for DeviceScreenToolbarItem
    /// </summary>
    public interface IDeviceScreenToolbarItemViewModel
    {
        /// <summary>
        /// To get IContextMenuViewModel.
        /// </summary>
        IContextMenuViewModel ContextMenuViewModel { get; }
    }
}

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// An entry of a device screen context menu: an action item or a separator.
    /// </summary>
    public interface IMenuItemViewModel
    {
        /// <summary>
        /// Gets a value indicating whether the entry is drawn as a divider.
        /// </summary>
        bool IsSeparator { get; }
    }
}

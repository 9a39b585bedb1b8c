namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    /// <summary>
    /// The compare layout content info
    /// </summary>
    public interface ICompareLayoutContentInfo : ILayoutContentInfo
    {
        /// <summary>
        /// Gets or sets the layout rule.
        /// </summary>
        ILayoutRule LayoutRule { get; set; }

        /// <summary>
        /// Gets the uip launch notification callback.
        /// </summary>
        IUipLaunchNotificationCallback UipLaunchNotificationCallback { get; }

        /// <summary>
        /// Gets the sub window launch notification callback.
        /// </summary>
        ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the view.
        /// </summary>
        ViewDataSource View { get; }
    }
}

using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This is marker Interface to package a set of objects to help build the menu list for Root,Top level and NavigationItemsViewModel.
    /// </summary>
    public interface IBuildMenuListSpecifier
    {
        /// <summary>
        /// LayoutFormat for Root,Top level and Category.
        /// </summary>
        LayoutFormat LayoutFormat { get; }

        /// <summary>
        /// MenuSourceType for Root,Top level and Category.
        /// </summary>
        MenuSourceType MenuSourceType { get; }

        /// <summary>
        /// Root menu.
        /// </summary>
        Page SelectedRootMenuOnStartup { get; }

        /// <summary>
        /// Device Messenger
        /// </summary>
        IDeviceMessenger Messenger { get; }

        /// <summary>
        /// To IDeviceScreenErrorHandler
        /// </summary>
        IDeviceScreenErrorHandler ErrorHandler { get; }

        /// <summary>
        /// To IDisplayAreaViewModelFactory
        /// </summary>
        IDisplayAreaViewModelFactory DisplayAreaViewModelFactory { get; }

        /// <summary>
        /// INodeModelHandler
        /// </summary>
        INodeModelHandler DeviceNodeModelHandler { get; }

        /// <summary>
        /// ICompareNodeModelHandler
        /// </summary>
        ICompareNodeModelHandler CompareNodeModelHandler { get; }
    }
}

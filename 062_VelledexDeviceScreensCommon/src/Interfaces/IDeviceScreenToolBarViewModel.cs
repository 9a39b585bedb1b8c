using System.Collections.ObjectModel;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for ToolBarViewModel for Device Screen
    /// </summary>
    public interface IDeviceScreenToolBarViewModel
    {
        /// <summary>
        /// Get the User Name
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Get or set whether the save and cancel buttons should be shown
        /// </summary>
        bool ShouldShowSaveCancelBtn { get; set; }

        /// <summary>
        /// Get the Collection of Items
        /// </summary>
        ObservableCollection<IDeviceScreenToolbarItemViewModel> Items { get; }
    }
}

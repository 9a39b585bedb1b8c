using Velledex.DeviceScreens.Interfaces;
using System.ComponentModel;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for the main window view model of a device screen.
    /// </summary>
    public interface IDeviceScreenSubWindowViewModel
    {
        /// <summary>
        /// Gets or sets the device tag.
        /// </summary>
        string DeviceTag { get; set; }

        /// <summary>
        /// Gets or sets the device status.
        /// </summary>
        string DeviceStatus { get; set; }

        /// <summary>
        /// Gets the device screen tool bar view model for the sub window view model.
        /// </summary>
        IDeviceScreenToolBarViewModel DeviceScreenToolBarViewModel { get; set; }

        /// <summary>
        /// Gets the device screen view model for the view model.
        /// </summary>
        ISubWindowContent DeviceScreenContentViewModel { get; }

        /// <summary>
        /// To add the content.
        /// </summary>
        /// <param name="deviceSubWindowContent">ISubWindowContent</param>
        void AddContent(ISubWindowContent deviceSubWindowContent);

        /// <summary>
        /// Handle the exit of the sub window.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">CancelEventArgs</param>
        void OnWindowClosing(object sender, CancelEventArgs e);
    }
}

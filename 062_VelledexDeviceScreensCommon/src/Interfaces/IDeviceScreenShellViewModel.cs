using System;
using System.ComponentModel;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for the main window view model of a device screen
    /// </summary>
    public interface IDeviceScreenShellViewModel : IMessengerMember, IDeviceScreenMainWindowCallback, IDisposable
    {
        /// <summary>
        /// Gets or sets the Device Tag
        /// </summary>
        string DeviceTag { get; set; }

        /// <summary>
        /// Gets or sets the Device Type
        /// </summary>
        string DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the Device Revision
        /// </summary>
        string DeviceRevision { get; set; }

        /// <summary>
        /// Gets or sets the device protocol
        /// </summary>
        Protocol DeviceProtocol { get; set; }

        /// <summary>
        /// Gets or sets the Device Status
        /// </summary>
        string DeviceStatus { get; set; }

        /// <summary>
        /// Gets or sets the window label - typically DeviceTag - Show when there is less screen then needed for the device screen - also used in the title bar
        /// </summary>
        string WindowLabel { get; set; }

        /// <summary>
        /// Gets the device screen view model for the main view model
        /// </summary>
        IDeviceScreenUiViewModel DeviceScreenViewModel { get; set; }

        /// <summary>
        /// To get OnlineDeviceScreenViewModel. 
        /// </summary>
        IDeviceScreenUiViewModel OnlineDeviceScreenViewModel { get; set; }

        /// <summary>
        /// To get OfflineDeviceScreenViewModel.
        /// </summary>
        IDeviceScreenUiViewModel OfflineDeviceScreenViewModel { get; set; }

        /// <summary>
        /// Gets the device screen tool bar view model for the main view model.
        /// </summary>
        IDeviceScreenToolBarViewModel DeviceScreenToolBarViewModel { get; set; }

        /// <summary>
        /// To update the main screen status.
        /// </summary>
        /// <param name="status">DeviceScreenStatus</param>
        void MainScreenStatusUpdate(DeviceScreenStatus status);

        /// <summary>
        /// To update the MainViewModel.
        /// </summary>
        /// <param name="viewModel">IDeviceScreenUiViewModel</param>
        /// <param name="deviceInformation">INodeDetails</param>
        /// <param name="devModelProvider">IDeviceModelProvider</param>
        /// <param name="deviceScreenViewModelFactory">IDeviceScreenViewModelFactory</param>
        /// <param name="deviceScreenHostOptions">IDeviceScreenHostOptions</param>
        void UpdateMainViewModel(IDeviceScreenUiViewModel viewModel, INodeDetails deviceInformation,
                             IDeviceModelProvider devModelProvider, IDeviceScreenViewModelFactory deviceScreenViewModelFactory, IDeviceScreenHostOptions deviceScreenHostOptions);

        /// <summary>
        /// Handle the exit of the application - this gives an oppertunity to cleanup any resources.
        /// </summary>
        void OnWindowClosing(object sender, CancelEventArgs e);


        /// <summary>
        /// Refresh the device screen error displayed.
        /// </summary>
        void RefreshDeviceScreenError();

        /// <summary>
        /// Display the device screen error.
        /// </summary>
        /// <param name="deviceScreenError">device Screen Error</param>
        void HandleDeviceScreenError(Velledex.DeviceScreens.Interfaces.IDeviceScreenError deviceScreenError);

        /// <summary>
        /// Clear the device screen error.
        /// </summary>
        /// <param name="deviceScreenError">device Screen Error</param>
        void HandleClearDeviceScreenError(Velledex.DeviceScreens.Interfaces.IDeviceScreenError deviceScreenError);
    }
}

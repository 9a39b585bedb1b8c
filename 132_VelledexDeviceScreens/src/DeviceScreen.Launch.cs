using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens
{
    public partial class DeviceScreen
    {
        /// <summary>
        /// The device nodes the screen was opened for (set by HandleDeviceScreenDisplay).
        /// </summary>
        private List<INodeDetails> _nodeDetailsList;

        /// <summary>
        /// Loads the screen of the first device node into the shell window that DisplayDeviceScreen
        /// opened with an empty screen: a compare screen of the first node against the last, a bulk-edit
        /// screen of the node, or the node's screen, as the model provider's screen type says.
        /// </summary>
        private Task View()
        {
            INodeDetails nodeDetails = _nodeDetailsList.First();
            var callback = (IDeviceScreenMainWindowCallback)CurrentMainViewModel;
            DeviceScreenType screenType = _deviceModelProvider.GetDeviceScreenType();
            IDeviceScreenUiViewModel viewModel = screenType == DeviceScreenType.Compare && _nodeDetailsList.Count > 1
                ? _deviceScreenViewModelFactory.CreateDeviceScreenViewModel(_deviceModelProvider, callback, nodeDetails, _nodeDetailsList.Last())
                : screenType == DeviceScreenType.BulkEdit
                    ? _deviceScreenViewModelFactory.CreateDeviceConfiguratorDeviceScreenViewModel(_deviceModelProvider, callback, nodeDetails)
                    : _deviceScreenViewModelFactory.CreateDeviceScreenViewModel(_deviceModelProvider, callback, nodeDetails);
            CurrentMainViewModel.UpdateMainViewModel(viewModel, nodeDetails, _deviceModelProvider, _deviceScreenViewModelFactory, _deviceScreenHostOptions);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Launches the UIP a LaunchUipMessage names for the screen's device through the UIP launcher,
        /// with this screen as the closing and error callback, and keeps the handler of the launched UIP.
        /// </summary>
        private async Task LaunchUipAsync(LaunchUipMessage uipMessage)
        {
            IUipInformation uipInformation = _uipInformationProvider.GetUipInformation(_systemId, uipMessage.UipId);
            if (uipInformation == null)
            {
                ErrorHandler.HandleError(nameof(DeviceScreen), nameof(LaunchUipAsync), DeviceScreenResource.ErrorOnOpenningNewWindow,
                                         new Exception("Failed to launch the UIP"));
                return;
            }

            var launchUipSpecifier = new LaunchUipSpecifier(_systemId, uipInformation, uipMessage.UipContext, _callContext, this, this,
                                                            uipMessage.UipLabel, LaunchSource.External);
            LaunchUipResult result = await _uipLauncher.LaunchAsync(launchUipSpecifier, null);
            if (result.Status.IsSuccessful)
            {
                lock (_lockUipHandlerObject)
                {
                    _uipHandler = result.UipHandler;
                    _uipHandlerList[uipMessage.UipId] = result.UipHandler;
                }
            }
            else
            {
                ErrorHandler.HandleError(nameof(DeviceScreen), nameof(LaunchUipAsync), DeviceScreenResource.ErrorOnOpenningNewWindow,
                                         new Exception("Failed to launch the UIP"));
            }
        }

        /// <summary>
        /// Shows a pop-up window modally with no owner window; returns when the user has closed it.
        /// </summary>
        private static void DisplayModalWindowWithOutItsOwner(Window window)
        {
            window.Owner = null;
            window.ShowDialog();
        }
    }
}

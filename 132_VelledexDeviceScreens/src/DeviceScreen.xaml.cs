/*
 * Builds device-screen view models for one or several devices, checking preconditions before
 * anything is shown. The single-node overload checks the host options' disabled-time data sources
 * and the device connection. On failure it shows a popup, publishes a null
 * initialization-completed event and closes the main view model. Otherwise it asks the factory for
 * a configurator view model backed by a SingleSpecifierImage model provider. The list overload
 * logs the requested devices and checks read permissions. It narrows the list when any device is
 * not granted, then awaits LoadDeviceScreen. Any exception is logged, published as a null
 * completion and passed to ErrorHandler.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceModel.Core;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceScreens.ViewModel.Factories;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceScreens {
    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback {
        /// <summary>
        /// Returns a pair of a success flag and a view model. When _hostOptions is null neither
        /// branch runs, so the result is (true, null); callers need to test the view model for null
        /// and not only the flag.
        /// </summary>
        private async Task<Tuple<bool, IDeviceScreenUiViewModel>> InitializeDeviceScreenViewModel(INodeDetails deviceNode) {
            bool result;
            IDeviceScreenUiViewModel deviceScreenViewModel;
            List<ViewDataSource> dataSourcesToBeat;
            IDeviceModelProvider modelProvider;
            result = true;
            deviceScreenViewModel = null;

            if (_hostOptions != null) {
                dataSourcesToBeat = _hostOptions.DisabledTimeConfigurations();

                // Continues only when the list exists, excludes Diagnostics and contains both
                // Configuration and Data. For example, [Configuration, Data] passes, while [Data]
                // or [Configuration, Data, Diagnostics] fails and yields (false, null).
                if (dataSourcesToBeat == null || dataSourcesToBeat.Contains(ViewDataSource.Diagnostics) || !dataSourcesToBeat.Contains(ViewDataSource.Configuration) || !dataSourcesToBeat.Contains(ViewDataSource.Data)) {
                    result = false;

                    var promptMessage = new PromptMessage { MessageContent = DeviceScreenResource.HostOptionsAndDeviceScreenTypeError };
                    ShowPopup(promptMessage);

                    // The null payload tells subscribers that initialization ended without a view
                    // model; the null-conditional Close covers the case where no main view model
                    // exists yet.
                    DeviceScreenEventAggregator.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                    CurrentMainViewModel?.Close(null, true);
                } else {
                    // The status is read for the _currentDeviceNode field; any value other than
                    // Connected repeats the failure reporting and returns (false, null) at once,
                    // so no model provider or view model is built.
                    if (await _deviceConnectionService.GetDeviceConnectionStatus(_currentDeviceNode, true) != AmsDeviceConnectionStatus.Connected) {
                        result = false;
                        var promptMessage = new PromptMessage { MessageContent = DeviceScreenResource.FailedToContactDevice };
                        ShowPopup(promptMessage);

                        DeviceScreenEventAggregator.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                        CurrentMainViewModel?.Close(null, true);
                        return new Tuple<bool, IDeviceScreenUiViewModel>(result, deviceScreenViewModel);
                    }

                    modelProvider = _deviceModelProvider;

                    // The factory always receives a SingleSpecifierImage provider. The existing
                    // one is reused if it already has that type. Otherwise a new one copies its
                    // protocol, high-latency warning setting and selected page, and takes the
                    // latency flag from deviceNode.
                    if (_deviceModelProvider.GetDeviceScreenType() != DeviceScreenType.SingleSpecifierImage) {
                        modelProvider = new DeviceModelProvider(DeviceScreenType.SingleSpecifierImage, _deviceModelProvider.GetProtocol(), deviceNode.IsHighLatency, _deviceModelProvider.ShouldShowHighLatencyWarning(), _deviceModelProvider.SelectedPage, Logger);
                    }

                    deviceScreenViewModel = _deviceScreenViewModelFactory.CreateDeviceConfiguratorDeviceScreenViewModel(modelProvider, CurrentMainViewModel, deviceNode);
                }
            }

            return new Tuple<bool, IDeviceScreenUiViewModel>(result, deviceScreenViewModel);
        }

        /// <summary>
        /// Failures in the permission check or in loading are caught below and reported, so the
        /// returned task does not fault from them.
        /// </summary>
        private async Task InitializeDeviceScreenViewModel(List<INodeDetails> nodesToShow) {
            var whatHappened = new System.Text.StringBuilder("Started initializing actual DeviceScreenViewModel")
                               .Append("\n\n==========Device(s) to Show==========\n\n");
            var deviceDetails = new System.Text.StringBuilder();

            // deviceDetails is built once and appended to every later log entry, so each message
            // names the same set of devices.
            nodesToShow.ToList().ForEach(item => {
                                             deviceDetails.Append(
                                                                  "\nDevice Tag: " + item.DeviceTag + "\n"
                                                                  + "Device Type: " + item.DeviceType + "\n"
                                                                  + "Device Revision: " + Convert.ToString(item.DeviceRevision) + "\n");
                                         });

            whatHappened.Append(deviceDetails);
            whatHappened.Append("\n\n=======================================\n\n");
            var logEntry = new DeviceScreenLogEntry(whatHappened.ToString(), System.Diagnostics.TraceEventType.Information);
            Logger.Log(logEntry);

            try {
                // Starts as a copy of all requested nodes; it is replaced only if some permission
                // is not granted.
                var devicesToLoad = nodesToShow.ToList();
                whatHappened = new System.Text.StringBuilder("\nCheck CanReadFromDevices permissions in Device Screen Access Services.")
                               .Append($"\n\nFor the following device(s): \n\n{deviceDetails}");
                logEntry = new DeviceScreenLogEntry(whatHappened.ToString(), System.Diagnostics.TraceEventType.Information);
                Logger.Log(logEntry);
                // CanReadFromDevices works on specifiers, so each node is cast to INodeSpecifier;
                // the results are iterated once for logging and then tested with TrueForAll.
                var deviceList = nodesToShow.ConvertAll(item => (INodeSpecifier)item);
                var permissionResults = DeviceScreenAccessServices.CanReadFromDevices(deviceList);
                whatHappened = new System.Text.StringBuilder("\nReceives the following result: \n");

                foreach (var result in permissionResults.ToList()) {
                    whatHappened.Append("\n" + $"\tDevice Permission: {result.Permission}"
                                              + $"\n\tReason: {result.Reason}\n");
                }

                whatHappened.Append($"\n\nFor the following device(s): \n\n{deviceDetails}");
                logEntry = new DeviceScreenLogEntry(whatHappened.ToString(), System.Diagnostics.TraceEventType.Information);
                Logger.Log(logEntry);

                // TrueForAll returns true for an empty list, so an empty result set loads every
                // requested device unchanged.
                var permissionToReadAllDevices = permissionResults.TrueForAll(result => result.Permission.Equals(DevicePermission.Granted));
                whatHappened = new System.Text.StringBuilder($"\nDo we have read permissions to all of the devices? {permissionToReadAllDevices}")
                               .Append($"\n\nFor the following device(s): \n\n{deviceDetails}");
                logEntry = new DeviceScreenLogEntry(whatHappened.ToString(), System.Diagnostics.TraceEventType.Information);
                Logger.Log(logEntry);

                if (!permissionToReadAllDevices) {
                    whatHappened = new System.Text.StringBuilder("\nCheck if devices are SisLock.")
                                   .Append($"\n\nFor the following device(s): \n\n{deviceDetails}");

                    // The devices to load become whatever GenerateNodeDetailsFromPermissionResults
                    // derives from the results and the original nodes. The log entry built above
                    // is written only after that call returns.
                    devicesToLoad = GenerateNodeDetailsFromPermissionResults(permissionResults, nodesToShow);
                    logEntry = new DeviceScreenLogEntry(whatHappened.ToString(), System.Diagnostics.TraceEventType.Information);
                    Logger.Log(logEntry);
                }

                whatHappened = new System.Text.StringBuilder("\nWill proceed in loading actual Device Screens.")
                               .Append($"\n\nFor the following device(s): \n\n{deviceDetails}");
                logEntry = new DeviceScreenLogEntry(whatHappened.ToString(), System.Diagnostics.TraceEventType.Information);
                Logger.Log(logEntry);

                // Awaited inside the try so that exceptions raised while loading the screens also
                // reach the catch below.
                await LoadDeviceScreen(devicesToLoad);
            } catch (Exception exception) {
                whatHappened = new System.Text.StringBuilder("\nAn error was encountered when initializing Device Screen View Model.")
                               .Append($"\n\nFor the following device(s): \n\n{deviceDetails}");
                logEntry = new DeviceScreenLogEntry(whatHappened.ToString(), System.Diagnostics.TraceEventType.Information);
                // Attaching the exception under the "Exception" key keeps its details in the log
                // entry alongside the device list.
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);

                // Publishes the same null completion as the single-node failure paths, then hands
                // the exception to ErrorHandler for display as a popup with the initialization
                // error message.
                DeviceScreenEventAggregator.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                ErrorHandler.HandleError("DeviceScreen", "InitializeDeviceScreenViewModel", DeviceScreenResource.ErrorInitializingDeviceScreen,
                                         exception, ErrorDisposition.None, null, ErrorDisplayType.Popup);
            }
        }
    }
}

/*
 * Handles node selection for the device screen shell. A selection with a node is passed to a
 * background task that creates the device screen and then initializes its view. A missing
 * selection or node only logs a warning. When initialization fails, the online view model, or the
 * general one when there is none, shows a warning popup through its navigation control and reverts
 * to the previously selected node. Switch-view requests are forwarded under a lock to the offline
 * or online view model, chosen by the current data source.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.Utilities.Common;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;
using NodeSelectionChangedEvent = Velledex.DeviceScreens.ViewModel.Events.NodeSelectionChangedEvent;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceScreens.ViewModel
{
    public partial class DeviceScreenShellViewModel : DeviceScreenBaseViewModel, IDeviceScreenShellViewModel
    {
        private void OnNodeSelectionChangedAsync(ISelectedNodeInformation selectedNodeInformation)
        {
            if (!(selectedNodeInformation is null) && !(selectedNodeInformation.SelectedNode is null))
            {
                // The task is not awaited, so this handler returns at once. Failures from the work
                // are reported only through the catch in SelectedNodeChangedAsync.
                Task.Run(() => SelectedNodeChangedAsync(selectedNodeInformation)).ConfigureAwait(false);
            }
            else
            {
                DeviceScreensLogEntry.NodeSelectionLogEntry logEntry = new DeviceScreensLogEntry.NodeSelectionLogEntry(
                $"DeviceScreenShellViewModel.OnNodeSelectionChangedAsync.Could not continue, selectedNodeInformation is null or SelectedNode is null", TraceEventType.Warning);
                Logger.Log(logEntry);
            }
        }

        private async Task SelectedNodeChangedAsync(ISelectedNodeInformation selectedNodeInformation)
        {
            try
            {
                // The screen is created before the view is initialized with the selection. An
                // exception from either step skips the rest and is reported as a notification
                // rather than rethrown.
                CreateDeviceScreen();
                await OnInitializeView(selectedNodeInformation);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(GetType().Name, MethodInfo.GetCurrentMethod().Name,
                            DeviceScreenResource.ErrorInitializingDeviceScreen, ex,
                            ErrorDisposition.Notify);
            }
        }

        private void ShowLockDeviceMessage(IDeviceNodeSelectionCallback callback)
        {
            // The popup is not tied to any view model, and it is shown through the caller's
            // callback rather than through this shell.
            PopUpMessage lockDeviceMessage = new PopUpMessage
            {
                Button = PopUpMessageButton.OK,
                MessageContent = DeviceScreenResource.SisDeviceLock,
                MessageTitle = DeviceScreenResource.DeviceAccessTitle,
                Severity = PopoUpMessageSeverity.Info,
                DeviceScreenViewModel = null
            };
            callback.DisplayMessage(lockDeviceMessage);
        }

        private void OnUnsuccessfulInitialization(INodeDetails selectNode)
        {
            try
            {
                DeviceScreenViewModel dsOnlineVm;

                // This prefers the online view model and falls back to the general one. The `as`
                // cast gives null when the object is not a DeviceScreenViewModel, and the check
                // below then throws.
                if (OnlineDeviceScreenViewModel is null)
                {
                    dsOnlineVm = DeviceScreenViewModel as DeviceScreenViewModel;
                }
                else
                {
                    dsOnlineVm = OnlineDeviceScreenViewModel as DeviceScreenViewModel;
                }

                PopUpMessage msg = new PopUpMessage
                {
                    Button = PopUpMessageButton.OK,
                    MessageContent = DeviceScreenResource.DeviceInformationUnavailable,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    Severity = PopoUpMessageSeverity.Warning
                };

                // A null view model is turned into an exception so that it reaches the catch. That
                // catch reports it as critical and clears IsInitializingView. On the success path
                // IsInitializingView is left unchanged.
                if (dsOnlineVm is null)
                    throw new ArgumentNullException(nameof(dsOnlineVm));

                ((IDeviceNodeSelectionCallback)dsOnlineVm.NavigationControlViewModel).DisplayMessage(msg);

                ((IDeviceSelectionNotificationCallback)dsOnlineVm).RevertToLastSelectedNodeForNodeSelection();
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(GetType().Name, nameof(OnUnsuccessfulInitialization), DeviceScreenResource.ErrorOnHandlingView, ex, ErrorDisposition.Critical);
                // In order to not interfere with the re-initialization happening after this initialization fails the boolean must be set to false
                IsInitializingView = false;
            }
        }

        /// <summary>
        /// Handles the switch view.
        /// </summary>
        /// <param name="rendererLayout">The renderer layout.</param>
        /// <param name="deviceMenu">The device menu.</param>
        private  void HandleSwitchView(IRendererLayout rendererLayout, DeviceMenu deviceMenu)
        {
            // The lock serializes view switches with any other code that locks asyncLock.
            lock (this.asyncLock)
            {
                DeviceScreenViewModel viewModel;

                // The source decides which view model gets the request. For example,
                // OfflineTemplate uses the offline view model, while EtherNetIp and every other
                // value use the online one. In both cases the general DeviceScreenViewModel is
                // used when the specific one is null. These direct casts throw when the object is
                // of another type, unlike the `as` cast used on failure.
                switch (this.deviceScreenDataSource)
                {
                    case ViewDataSource.OfflineTemplate:
                        if (OfflineDeviceScreenViewModel is null)
                        {
                            viewModel = (DeviceScreenViewModel)DeviceScreenViewModel;
                        }
                        else
                        {
                            viewModel = (DeviceScreenViewModel)OfflineDeviceScreenViewModel;
                        }
                        break;
                    case ViewDataSource.EtherNetIp:
                    default:
                        if (OnlineDeviceScreenViewModel is null)
                        {
                            viewModel = (DeviceScreenViewModel)DeviceScreenViewModel;
                        }
                        else
                        {
                            viewModel = (DeviceScreenViewModel)OnlineDeviceScreenViewModel;
                        }
                        break;
                }

                // This skips the call when the chosen view model and its fallback are both null.
                if (!(viewModel is null))
                {
                    viewModel.HandleSwitchView(rendererLayout, deviceMenu);
                }
            }
        }

    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;

using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceScreens.ViewModel.Toolbar;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;

using System.Windows.Controls;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;


using Velledex.DeviceScreens.View;
using Velledex.CCS.Common.Data;

using Velledex.DeviceScreens.Common.Messages;

using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.ViewModel.Events;

using Velledex.DeviceUI.UidRenderer.Common;

using Velledex.DeviceModel.Core;
using ILogger = Velledex.CCS.Common.Logging.Interfaces.ILogger;

using System.Windows;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

using DeviceScreenLogMessages = Velledex.DeviceScreens.Common.LanguageResource.DeviceScreenLogMessages;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// Implements a screen launcher using menu item and toolbar button clicks as a starting point.
    /// </summary>
    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {
        #region Worker Methods

        #region Display Device Screen
        /// <summary>
        /// Create the correct ScreenLauncher and Display the Device Screen Initial page
        /// </summary>
        private void DisplayDeviceScreen(List<INodeDetails> nodeDetailsList, IModelContext modelContext, IDeviceScreenToolbar toolbar)
        {          

            if (nodeDetailsList == null)
            {
                throw new ArgumentNullException(nameof(nodeDetailsList));
            }

            if (modelContext == null)
            {
                throw new ArgumentNullException(nameof(modelContext));
            }

            if (toolbar == null)
            {
                throw new ArgumentNullException(nameof(toolbar));
            }

            // Stored before the try block so that the launch logging in
            // LaunchJobInProgressViewAsync can read the session key and campaign name even if
            // building the window fails.
            _modelContext = modelContext;

            DeviceScreenLogEntry logEntry;

            try
            {
                //Set the Current Permission States for the toolBarViewModel
                var isSaveButtonAvailable = _deviceModelProvider.ShouldShowActionButton();

                //Create the ToolBar ViewModel
                var toolBarViewModel = new DeviceScreenToolBarViewModel(toolbar, Logger, Messenger, ErrorHandler, isSaveButtonAvailable, modelContext.UserContext, nodeDetailsList[0].NodeSystemId,
                                                                        nodeDetailsList[0].NodeViewDataSource,DeviceScreenEventAggregator);          

                // Only the first node drives the toolbar and window. Save and Cancel are shown for
                // these five data sources and hidden for all others, including OfflineConfigure.
                switch (nodeDetailsList[0].NodeViewDataSource)
                {
                    case ViewDataSource.Online:
                    case ViewDataSource.OnlineApp:
                    case ViewDataSource.Offline:
                    case ViewDataSource.Wireless:
                    case ViewDataSource.Payload:
                        toolBarViewModel.ShouldShowSaveCancelBtn = true;
                        break;
                    default:
                        toolBarViewModel.ShouldShowSaveCancelBtn = false;
                        break;
                }

                // The null-conditional access only guards a null first element. An empty list
                // still throws at the toolbar creation above, and that is reported by the catch
                // below.
                var logText = new StringBuilder("Creating the DeviceScreenMainWindow for ");
                logText.Append("\nDevice Tag: ");
                logText.Append(nodeDetailsList[0]?.DeviceTag);
                logText.Append("\nDevice Type: ");
                logText.Append(nodeDetailsList[0]?.DeviceType);
                logText.Append("\nDevice Revision: ");
                logText.Append(nodeDetailsList[0]?.DeviceRevision);
                logEntry = new DeviceScreenLogEntry(logText.ToString(), TraceEventType.Information);
                Logger.Log(logEntry);

                //Create the Main Window View model
                CurrentMainViewModel = new DeviceScreenShellViewModel( Logger, 
                                                                       Messenger, 
                                                                       ErrorHandler, 
                                                                       nodeDetailsList[0].DeviceTag,
                                                                       nodeDetailsList[0].DeviceType,
                                                                       nodeDetailsList[0].DeviceRevision,
                                                                       nodeDetailsList[0].DeviceProtocol, 
                                                                       toolBarViewModel, 
                                                                       ScanDeviceProgressTracker,
                                                                       DeviceScreenEventAggregator)
                {
                    DeviceScreenViewModel = _deviceScreenViewModelFactory.CreateEmptyDeviceScreenViewModel(ErrorHandler)
                };
                //Create the Main Window View
                CurrentMainView = new DeviceScreenMainWindow(CurrentMainViewModel);

                // Show the Main Window with the EmptyDeviceScreenViewModel
                logText.Clear();
                // The same StringBuilder is reused after Clear, so this second entry carries only
                // its own header and device fields.
                logText.Append("Showing the DeviceScreenMainWindow with an EmptyDeviceScreenViewModel");
                logText.Append("\nDevice Tag: ");
                logText.Append(nodeDetailsList[0]?.DeviceTag);
                logText.Append("\nDevice Type: ");
                logText.Append(nodeDetailsList[0]?.DeviceType);
                logText.Append("\nDevice Revision: ");
                logText.Append(nodeDetailsList[0]?.DeviceRevision);
                logEntry = new DeviceScreenLogEntry(logText.ToString(), TraceEventType.Information);
                Logger.Log(logEntry);

                ((Window)CurrentMainView).Topmost = true;
                ((Window)CurrentMainView).Show();
            }
            catch (Exception ex)
            {
                string errorMessage;
                // Only Online selects the online launch-failure text. Every other source, or an
                // empty list, falls back to the offline text, and then the tag is formatted as
                // empty.
                if (nodeDetailsList?.FirstOrDefault()?.NodeViewDataSource == ViewDataSource.Online)
                    errorMessage = string.Format(DeviceScreenResource.OnlineDeviceScreenFailedToLaunch, nodeDetailsList?.FirstOrDefault()?.DeviceTag);
                else
                    errorMessage = string.Format(DeviceScreenResource.OfflineConfigureFailedToLaunch, nodeDetailsList?.FirstOrDefault()?.DeviceTag);
                
                // ContinueOperation with a message box means the failure is shown to the user and
                // swallowed, and no exception reaches the caller.
                ErrorHandler.HandleError(
                    typeof(DeviceScreen).Name,
                    "HandleDeviceScreenDisplay",
                    errorMessage,
                    ex,
                    ErrorDisposition.ContinueOperation,
                    null,
                    ErrorDisplayType.Popup);
            }
        }
        #endregion

        #region Check SIS Lock
        /// <summary>
        /// To check whether device has SIS Lock enabled
        /// </summary>
        private List<INodeDetails> CheckSisLock(List<IDevicePermissionResult> permissionResults, List<INodeDetails> nodeDetailsList)
        {
            // The caller receives the same list instance back. Its IsSisLocked flags are updated
            // in place.
            string message = string.Empty;

            bool isSisLocked = false;
            DeviceScreenLogEntry logEntry;
            try
            {
                if (permissionResults != null)
                {
                    logEntry = new DeviceScreenLogEntry("CheckSisLock Start.", TraceEventType.Information);

                    Logger.Log(logEntry);

                    // Indexes permissionResults and nodeDetailsList in parallel, so the two lists
                    // must be the same length and in the same node order. A shorter node list
                    // throws, and that is handled by the catch.
                    for (Int32 index = 0; index < permissionResults.Count; index++)
                    {
                        // Only a denial whose reason is SisDeviceLock marks the node as locked.
                        // Denials for other reasons leave the flag untouched.
                        if (permissionResults[index].Permission == DevicePermission.Denied &&
                            permissionResults[index].Reason == DevicePermissionReason.SisDeviceLock) // User doesn't have SIS Permission.
                        {
                            logEntry = new DeviceScreenLogEntry("User has No Permission. Reason: DevicePermissionReason.SisDeviceLock", TraceEventType.Information);
                            Logger.Log(logEntry);

                            isSisLocked = true;
                            nodeDetailsList[index].IsSisLocked = isSisLocked;
                        }
                    }

                    // If any node is SIS locked, a warning is shown and the launch continues.
                    // Nodes that are not locked keep whatever IsSisLocked value they already had.
                    if (isSisLocked)
                    {
                        message = _deviceScreenAccessServices.GetPermissionString(DevicePermissionReason.SisDeviceLock);
                        ShowPopUpMessage(message,
                                         DeviceScreenResource.DeviceAccessTitle,
                                         PopUpMessageButton.OK,
                                         PopoUpMessageSeverity.Warning,
                                         null,
                                         null,
                                         false);
                    }
                    else
                    {
                        // With no SIS lock, this branch always shows the error popup and cancels
                        // the screen, even when every permission was granted and the message stays
                        // empty. The message used is the reason text of the first non-granted
                        // result.
                        message = string.Empty;
                        foreach (var permission in permissionResults)
                        {
                            if (permission.Permission == DevicePermission.Granted)
                            {
                                continue;
                            }

                            message = _deviceScreenAccessServices.GetPermissionString(permission.Reason);
                            break;
                        }

                        ShowPopUpMessage(message,
                                         DeviceScreenResource.DeviceAccessTitle,
                                         PopUpMessageButton.OK,
                                         PopoUpMessageSeverity.Error,
                                         null,
                                         null,
                                         false);

                        // Initialization is reported as completed before cancelling, so anything
                        // waiting on that event is released.
                        DeviceScreenEventAggregator?.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                        OnCancelDeviceScreen(null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Completion is also published on failure, so waiters are not left blocked when
                // the check throws.
                DeviceScreenEventAggregator?.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);

                ErrorHandler.HandleError(
                     typeof(DeviceScreen).Name,
                     nameof(CheckSisLock),
                     DeviceScreenResource.ErrorInitializingDeviceScreen,
                     ex,
                     ErrorDisposition.LaunchUnavailable,
                     null,
                     ErrorDisplayType.Popup);
            }

            logEntry = new DeviceScreenLogEntry("CheckSisLock End.", TraceEventType.Information);

            Logger.Log(logEntry);

            return nodeDetailsList;
        }
        #endregion

        #region Start JoB
        /// <summary>
        /// Awaits the whole job-in-progress launch, then closes the device screen only if the user
        /// cancelled it.
        /// </summary>
        private async Task DisplayJobInProgressAsync(INodeDetails nodeDetails)
        {
            var isCanceled = false;
            isCanceled = await LaunchJobInProgressViewAsync(nodeDetails);

            var logEntry = new DeviceScreenLogEntry(
                                DeviceScreenLogMessages.LaunchJinPCompleted()
                             , TraceLogType.LogAlways);
            Logger.Log(logEntry);

            if (true == isCanceled)
            {
                CancelDeviceScreen();
            }
        }

        /// <summary>
        /// Returns true only when the generic-page launch handler reports that Cancel was clicked.
        /// The job-in-progress path always returns false.
        /// </summary>
        private async Task<bool> LaunchJobInProgressViewAsync(INodeDetails nodeDetails)
        {
            DeviceScreenLogEntry logEntry = new DeviceScreenLogEntry(
                                                    DeviceScreenLogMessages.LaunchJinPStart((INodeSpecifier)nodeDetails)
                                                 , TraceLogType.LogAlways);

            Logger.Log(logEntry);
            var isCancelButtonClicked = false;

            try
            {
                //Set the default state in the device Model Provider
                _deviceModelProvider.SetDefaultState(nodeDetails.UiConfigurationData.Mode, nodeDetails.UiConfigurationData.Page, nodeDetails.UiConfigurationData.DeviceScreenId);

                var isSisLocked = nodeDetails.IsSisLocked;

                ObservableCollection<NodeDetails> currentAttachedNodes = nodeDetails.UiConfigurationData.CurrentAttachedNodes;

                //Create the UI Collection for the Attached Nodes
                var attachedNodes = new ObservableCollection<IAttachedNodeDetails>();

                if (currentAttachedNodes != null)
                {
                    foreach (var node in currentAttachedNodes)
                    {
                        attachedNodes.Add(new AttachedNodeDetails(node));
                    }

                    // The attached-nodes button is only turned on for more than one attached node.
                    // It is never turned off here.
                    if (attachedNodes.Count > 1)
                    {
                        _deviceModelProvider.ShouldShowAttachedNodesButton(true);
                    }
                }

                // Generic pages and OfflineConfigure use the launch handler, which can be
                // cancelled. All other nodes run the job in progress.
                if (true == DeviceScreenViewModelFactory.ShouldLaunchGenericPages(nodeDetails.DeviceTypeIdentifier) ||
                   ViewDataSource.OfflineConfigure == ((INodeSpecifier)nodeDetails).NodeViewDataSource)
                {
                     isCancelButtonClicked = await RunDeviceScreenLaunchHandlerAsync(nodeDetails);
                }
                else
                {
                    await RunJobInProgressAsync(nodeDetails, attachedNodes, isSisLocked);
                }
                // A SIS-locked node hides the snack bar after either launch path completes.
                if (isSisLocked)
                {
                    // Raise the indexchanged event to change the icons of the toolbar                    
                    DeviceScreenEventAggregator.GetEvent<SnackBarVisibilityEvent>().Publish(false);
                }
            }
            catch (Exception ex)
            {
                // The online launch-failure text is used here regardless of the node's data
                // source.
                var errorMessage = string.Format(DeviceScreenResource.OnlineDeviceScreenFailedToLaunch, nodeDetails.DeviceTag);
                ErrorHandler.HandleError(
                    typeof(DeviceScreen).Name,
                   nameof(LaunchJobInProgressViewAsync),
                    errorMessage,
                    ex,
                    ErrorDisposition.ContinueOperation,
                    null,
                    ErrorDisplayType.Popup);

                // Raise the indexchanged event to change the icons of the toolbar                    
                DeviceScreenEventAggregator.GetEvent<SnackBarVisibilityEvent>().Publish(false);
            }

            logEntry = new DeviceScreenLogEntry(
                                DeviceScreenLogMessages.LaunchJinPEnd()
                             , TraceLogType.LogAlways);


            Logger.Log(logEntry);
            // Runs after both success and failure. It needs _modelContext and its DeviceSession,
            // which are set in DisplayDeviceScreen.
            Logger.LogPerfMessage<DeviceScreenPerfLogEntry>(DeviceScreenLogMessages.LaunchJinPEnd(), new DeviceScreenLogger(_modelContext.DeviceSession.SessionKey, _modelContext.CampaignName, DeviceScreenMetrics.LaunchJobInProgressMetrics.ToString(), true));
            return isCancelButtonClicked;
        }
        #endregion

        #region Notifier Method High Latency Warning

        /// <summary>
        /// Check DoNotShowHighLatencyWarning Registry value and updates accordingly 
        /// </summary>
        private bool CheckandUpdateHighLatencyWarning(INodeDetails nodeDetails)
        {
            // The Alarms and Trends pages skip the warning and also skip the
            // _currentViewDataSource update below.
            if (_deviceModelProvider.SelectedPage == Page.Alarms || _deviceModelProvider.SelectedPage == Page.Trends)
            {
                return true;
            }

            // The warning is shown only for Online nodes, and only while the provider still says
            // to show it.
            if (_deviceModelProvider.ShouldShowHighLatencyWarning() && nodeDetails.NodeViewDataSource == ViewDataSource.Online)
            {
                var popUpResult = DisplayPopUpMessage(DeviceScreenResource.HighLatencyInfo,
                                                      DeviceScreenResource.HighLatencyTitle,
                                                      PopUpMessageButton.OKCancel,
                                                      PopoUpMessageSeverity.Warning, showDialogCheckBox: true);

                // The "don't show again" choice is saved whether the user pressed OK or Cancel.
                _deviceScreenNotifierCallback.UpdateHighLatencyNotifier(popUpResult.DontShowWarningDialog);

                if (popUpResult.InteractionResult == UserInteractionResult.Cancel)
                {
                    DeviceScreenEventAggregator?.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                    OnCancelDeviceScreen(null);
                    return false;
                }
            }

            _currentViewDataSource = nodeDetails.NodeViewDataSource;
            return true;
        }

        #endregion

        #region Uid Action

        /// <summary>
        /// Opens a separate window for a device action, using the UidActionMessage it receives.
        /// </summary>
        private void OnUidActionCompleted(object message) 
        {
            var currentMessage = message as UidActionMessage;
            // A message that is missing or of another type throws here, before the try block, so
            // it is not routed to the error handler.
            if (currentMessage == null) 
            {
                throw new ArgumentNullException(nameof(message));
            }

            try 
            {
                // The bootstrapper and the content view model both receive the same action list
                // from the invoke specifier.
                var activityMonitor = new DiscreetActionBootstrapper(new DeviceScreenDiscreetActionUiRequestHandler(Messenger, Logger)
                                                                     , currentMessage.ClientInvokeActionSpecifier.Actions, Logger, _eventAggregator);

                var discreetActionScreenContentViewModel = new DiscreetUidActionScreenContentViewModel( currentMessage.ClientInvokeActionSpecifier.Label,
                                                                                                        currentMessage.ClientInvokeActionSpecifier.Actions,
                                                                                                        currentMessage.RendererBootstrapper,
                                                                                                        ErrorHandler,
                                                                                                        Logger,
                                                                                                        Messenger,
                                                                                                        activityMonitor,
                                                                                                        currentMessage.ClientInvokeActionSpecifier.RendererBehavior,
                                                                                                        currentMessage.AsyncResult,
                                                                                                        currentMessage.ClientInvokeActionSpecifier.IsBlocking)
                {
                    ViewModel = currentMessage.SubWindowContent,
                    MethodWindowTitle = CurrentMainViewModel.WindowLabel,
                    WindowIcon = WindowIcon
                };

                // The window is created on the application dispatcher because WPF windows must be
                // built on the UI thread. Invoke blocks the caller until Show has returned.
                Application.Current.Dispatcher.Invoke(() => new DeviceScreenActionRendererMainWindow(this, discreetActionScreenContentViewModel).Show());
            }
            catch (Exception ex) 
            {
                ErrorHandler.HandleError(
                    typeof(DeviceScreen).Name,
                    nameof(OnUidActionCompleted),
                    "Launch Method Error",
                    ex,
                    ErrorDisposition.ContinueOperation,
                    null,
                    ErrorDisplayType.Popup);
            }
        }
        #endregion

        #endregion
    }
}

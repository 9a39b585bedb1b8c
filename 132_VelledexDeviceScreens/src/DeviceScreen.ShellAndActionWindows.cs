/*
 * Builds and shows the device screen's main shell window from a list of node details, and opens a
 * separate action renderer window when a UID action message arrives. DisplayDeviceScreen checks
 * its inputs and stores the model context. It then builds a toolbar view model whose Save/Cancel
 * visibility depends on the first node's view data source, wraps it in a shell view model holding
 * an empty device screen view model, and shows that window topmost. OnUidActionCompleted unpacks a
 * UidActionMessage into an action bootstrapper and a content view model, then shows the renderer
 * window through the application dispatcher. Both methods report exceptions raised inside their
 * try blocks to ErrorHandler as a popup with Continue disposition instead of rethrowing. The
 * action window reads CurrentMainViewModel.WindowLabel, so it relies on DisplayDeviceScreen having
 * set CurrentMainViewModel; otherwise the resulting exception ends up in that popup.
 */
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

            // These argument checks sit before the try block, so their exceptions reach the caller
            // rather than ErrorHandler. An empty list passes them, but indexing element 0 inside
            // the try then throws, and that is reported as a launch failure popup.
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

            // Assigned before the try block, so the context stays stored even when building or
            // showing the window fails afterwards.
            _modelContext = modelContext;

            DeviceScreenLogEntry logEntry;

            // Every node value below is read from the first list entry only; any further entries
            // are not used in this method.
            try
            {
                //Set the Current Permission States for the toolBarViewModel
                var isSaveButtonAvailable = _deviceModelProvider.ShouldShowActionButton();

                //Create the ToolBar ViewModel
                var toolBarViewModel = new DeviceScreenToolBarViewModel(toolbar, Logger, Messenger, ErrorHandler, isSaveButtonAvailable, modelContext.UserContext, nodeDetailsList[0].NodeSystemId,
                                                                        nodeDetailsList[0].NodeViewDataSource,DeviceScreenEventAggregator);          

                // The five listed sources turn the Save/Cancel buttons on and any other value
                // turns them off; for example Online gives true, while a source outside this list
                // gives false.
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

                // The log text is built from the first node's tag, type and revision, each on its
                // own line, and logged at Information level before the shell is created.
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
                    DeviceScreenViewModel = _deviceScreenViewModelFactory.CreateEmptyDeviceScreenViewModel(ErrorHandler),
                    HostingMode = _deviceScreenMode
                };
                //Create the Main Window View
                CurrentMainView = new DeviceScreenMainWindow(CurrentMainViewModel);

                // Show the Main Window with the EmptyDeviceScreenViewModel
                logText.Clear();
                // The same builder is reused after Clear for the second message, which is logged
                // just before the window is made topmost and shown.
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
                // Only the Online source selects the online failure text; OnlineApp, Offline,
                // Wireless, Payload, any other source, or an empty list fall through to the
                // offline configure text. The FirstOrDefault chain tolerates an empty list here,
                // and string.Format renders the missing tag as empty.
                string errorMessage;
                if (nodeDetailsList?.FirstOrDefault()?.NodeViewDataSource == ViewDataSource.Online)
                    errorMessage = string.Format(DeviceScreenResource.OnlineDeviceScreenFailedToLaunch, nodeDetailsList?.FirstOrDefault()?.DeviceTag);
                else
                    errorMessage = string.Format(DeviceScreenResource.OfflineConfigureFailedToLaunch, nodeDetailsList?.FirstOrDefault()?.DeviceTag);
                
                // Continue disposition lets control return normally to the caller after the popup,
                // so a failed launch does not propagate the exception.
                ErrorHandler.HandleError(
                    typeof(DeviceScreen).Name,
                    "HandleDeviceScreenDisplay",
                    errorMessage,
                    ex,
                    ErrorDisposition.Continue,
                    null,
                    ErrorDisplayType.Popup);
            }
        }
        #endregion


        #region Uid Action

        /// <summary>
        /// Message handler for a completed UID action; the payload arrives as object and must be a
        /// UidActionMessage.
        /// </summary>
        private void OnUidActionCompleted(object message) 
        {
            // A message of any other type, or null, throws ArgumentNullException before the try
            // block, so it is not reported through ErrorHandler.
            var currentMessage = message as UidActionMessage;
            if (currentMessage == null) 
            {
                throw new ArgumentNullException(nameof(message));
            }

            // All window construction runs inside this try, so a failure in the bootstrapper, view
            // model or window is shown as a popup instead of escaping the handler.
            try 
            {
                // The bootstrapper receives the message's action list and a UI request handler
                // built on this screen's Messenger and Logger. It is passed on below as the
                // activity monitor of the content view model.
                var activityMonitor = new DiscreetActionBootstrapper(new DeviceScreenDiscreetActionUiRequestHandler(Messenger, Logger)
                                                                     , currentMessage.ClientInvokeActionSpecifier.Actions, Logger, _eventAggregator);

                // Label, actions, renderer behavior, blocking flag and async result all come from
                // the message's ClientInvokeActionSpecifier or the message itself; the window
                // title is copied from the shell view model's WindowLabel.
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

                // WPF windows must be created and shown on the dispatcher thread, so both steps
                // run inside Dispatcher.Invoke, which blocks until they finish. This screen is
                // passed to the window as its owning callback.
                Application.Current.Dispatcher.Invoke(() => new DeviceScreenActionRendererMainWindow(this, discreetActionScreenContentViewModel).Show());
            }
            catch (Exception ex) 
            {
                // Failures are reported under this method's name with the fixed text "Launch
                // Method Error" and Continue disposition, so the handler returns normally after
                // the popup.
                ErrorHandler.HandleError(
                    typeof(DeviceScreen).Name,
                    nameof(OnUidActionCompleted),
                    "Launch Method Error",
                    ex,
                    ErrorDisposition.Continue,
                    null,
                    ErrorDisplayType.Popup);
            }
        }
        #endregion

        #endregion
    }
}

/*
 * Opens secondary windows for a device screen. One method builds a critical-parameters sub window
 * through its own renderer bootstrapper; the other sends a general sub-window request either to a
 * hosted sub window (maximized mode) or to a standalone window with its own toolbar. Both take the
 * online and offline save/cancel services from the main view model, fall back to the base device
 * screen view model when either is null, and attach them to the outgoing message. Both catch every
 * exception inside their try block and report it through ErrorHandler as a popup with CONTINUE
 * disposition instead of rethrowing.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceScreens.ViewModel.Toolbar;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// This is a Device Screen class responsible for executing a UID.
    /// <list type="bullet">
    /// <term> Execute based on device screen request. </term>
    /// <term> Handle Save/Cancel </term>
    /// <term> Error Handling </term>
    /// <term> Toolbar Function Button </term>
    /// </list>
    /// </summary>
    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {
        /// <summary>
        /// Open new UIPs to modify critical parameters
        /// </summary>
        /// <param name="view">The view.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:CatchGeneralExceptionTypes", Justification = "All exceptions should be caught")]
        public async Task OpenModifyCriticalParametersSubWindowAsync(IView view)
        {
            // The null check sits outside the try, so in this async method the
            // ArgumentNullException faults the returned Task instead of reaching the error popup
            // below.
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            try
            {
                // For example, tag "TT1", type "T" and revision "2" give "TT1 [T Rev. 2] - "
                // followed by the localized modify-critical-parameters text; the same string
                // becomes the window title.
                var title = CurrentMainViewModel.DeviceTag + " [" + CurrentMainViewModel.DeviceType + " Rev. " + CurrentMainViewModel.DeviceRevision + "] - " + DeviceScreenResource.ModifyCriticalParameters;

                ISubWindowContent content = null;
                var subWindowMessage = new CriticalParametersWindowMessage();
                // The new bootstrapper wraps the logger, the existing rendererBootstrapper and the
                // event aggregator; it travels on the message so the content bootstrapper can
                // render the parameter list with it.
                var renderBootstrapper = new CriticalParametersRendererBootstrapper(Logger, rendererBootstrapper, DeviceScreenEventAggregator);
                subWindowMessage.View = view;
                subWindowMessage.LayoutFormat = LayoutFormat.None;
                subWindowMessage.ParameterListRenderererBootstrapper = renderBootstrapper;

                ISaveCancelServices onlineSaveCancelServices = null;
                ISaveCancelServices offlineSaveCancelServices = null;
                // If no separate online view model exists, the base DeviceScreenViewModel supplies
                // the services, so when both are null, online and offline share one instance; a
                // view model of another type makes the cast throw, and the catch below reports it.
                if (CurrentMainViewModel.OnlineDeviceScreenViewModel != null)
                {
                    onlineSaveCancelServices = ((DeviceScreenViewModel)CurrentMainViewModel.OnlineDeviceScreenViewModel).SaveCancelServices;
                }
                else
                {
                    onlineSaveCancelServices = ((DeviceScreenViewModel)CurrentMainViewModel.DeviceScreenViewModel).SaveCancelServices;
                }

                if (CurrentMainViewModel.OfflineDeviceScreenViewModel != null)
                {
                    offlineSaveCancelServices = ((DeviceScreenViewModel)CurrentMainViewModel.OfflineDeviceScreenViewModel).SaveCancelServices;
                }
                else
                {
                    offlineSaveCancelServices = ((DeviceScreenViewModel)CurrentMainViewModel.DeviceScreenViewModel).SaveCancelServices;
                }

                // The node model handler always comes from the base view model, whatever online or
                // offline view models exist, and its RendererBehavior is copied onto the message
                // as well.
                var nodeModelHandler = CurrentMainViewModel.DeviceScreenViewModel.GetNodeModelHandler();

                subWindowMessage.OnlineSaveCancelServices = onlineSaveCancelServices;
                subWindowMessage.OfflineSaveCancelServices = offlineSaveCancelServices;
                subWindowMessage.NodeModelHandler = nodeModelHandler;
                subWindowMessage.RendererBehavior = nodeModelHandler.RendererBehavior;
                // Content creation is awaited and may return null or content whose renderer
                // failed; both cases are checked before any window opens.
                content = await this.contentBootstrapper.CreateCriticalParametersContent(subWindowMessage, title);

                // Null content and a failed renderer are handled the same way: an error log entry
                // and a popup, with no window opened and no exception thrown.
                if (content == null || content.IsRendererFailed)
                {
                    Logger.Log(new RendererLogEntry.CriticalParametersLogEntry(
                        "OpenModifyCriticalParametersSubWindowAsync() - Failed to create content",
                        TraceEventType.Error));
                    ErrorHandler.HandleError(
                        "DeviceScreen",
                        "OpenModifyCriticalParametersSubWindowAsync",
                        DeviceScreenResource.ErrorOnOpenningNewWindow,
                        ErrorDisposition.CONTINUE,
                        null,
                        ErrorDisplayType.Popup);
                }
                else
                {
                    // Null is passed for the toolbar items, whereas OpenSubWindow passes the main
                    // toolbar's items for launches other than alert simulation.
                    UserNameOnlyToolbarViewModel toolbarViewModel = new UserNameOnlyToolbarViewModel(this.Logger, this.ErrorHandler, this.deviceScreenBootstrapper.UserContext, null);

                    var modifyCriticalParametersViewModel = new DeviceScreenSubWindowViewModel(this.Logger, this.ErrorHandler)
                    {
                        DeviceWindowTitle = title,
                        DeviceTag = CurrentMainViewModel.DeviceTag,
                        DeviceScreenToolBarViewModel = toolbarViewModel,
                    };
                    // Invoke runs the window opening on the WPF dispatcher thread, which owns the
                    // UI objects, and blocks this method until it finishes; render priority orders
                    // it among pending dispatcher work.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => OpenSubWindow(content.View, modifyCriticalParametersViewModel, LaunchItemType.NotDefined)));
                }
            }
            catch (Exception exception)
            {
                // Only the exception message goes into the log entry, while HandleError receives
                // the full exception object.
                Logger.Log(new RendererLogEntry.CriticalParametersLogEntry(
                         "OpenModifyCriticalParametersSubWindowAsync() - Exception occurred: " + exception.Message,
                         TraceEventType.Error));
                ErrorHandler.HandleError(
                    "DeviceScreen",
                    "OpenModifyCriticalParametersSubWindowAsync",
                    DeviceScreenResource.ErrorOnOpenningNewWindow,
                    exception,
                    ErrorDisposition.CONTINUE,
                    null,
                    ErrorDisplayType.Popup);
            }
        }

        /// <summary>
        /// Opens the requested device sub window.
        /// </summary>
        /// <param name="message">SubWindowMessage</param>
        [SuppressMessage("Microsoft.Design", "CA1031:CatchGeneralExceptionTypes", Justification = "All exceptions should be caught")]
        public async Task OpenSubWindow(SubWindowMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("windowMessage");
            }

            try
            {
                // A request with LaunchItemType.NotDefined is rejected with a not-supported error
                // popup; the cast to CommonWindowMessage throws for other message types, and that
                // exception is caught and reported below.
                if (message.LaunchItemType == LaunchItemType.NotDefined)
                {
                    var popUpMessage = new PopUpMessage()
                    {
                        MessageContent = DeviceScreenResource.NotSupported,
                        MessageTitle = DeviceScreenResource.Error,
                        Button = PopUpMessageButton.CLOSE,
                        Severity = PopoUpMessageSeverity.Error,
                        DeviceScreenViewModel = ((CommonWindowMessage)message).DeviceScreenViewModel,
                    };
                    this.DisplayPopUp(popUpMessage);
                    return;
                }

                // Edit mode is decided before the services are chosen, yet in edit mode the method
                // still attaches both save/cancel services to the message and only then returns
                // without opening a window.
                bool isEditMode = this.IsEditMode(message);
                ISaveCancelServices onlineSaveCancelServices = null;
                // The fallback rules match the critical-parameters method: the base view model's
                // services stand in for a missing online or offline view model.
                if (CurrentMainViewModel.OnlineDeviceScreenViewModel != null)
                {
                    onlineSaveCancelServices = ((DeviceScreenViewModel)CurrentMainViewModel.OnlineDeviceScreenViewModel).SaveCancelServices;
                }
                else
                {
                    onlineSaveCancelServices = ((DeviceScreenViewModel)CurrentMainViewModel.DeviceScreenViewModel).SaveCancelServices;
                }

                ISaveCancelServices offlineSaveCancelServices = null;
                if (CurrentMainViewModel.OfflineDeviceScreenViewModel != null)
                {
                    offlineSaveCancelServices = ((DeviceScreenViewModel)CurrentMainViewModel.OfflineDeviceScreenViewModel).SaveCancelServices;
                }
                else
                {
                    offlineSaveCancelServices = ((DeviceScreenViewModel)CurrentMainViewModel.DeviceScreenViewModel).SaveCancelServices;
                }

                message.OnlineSaveCancelServices = onlineSaveCancelServices;
                message.OfflineSaveCancelServices = offlineSaveCancelServices;

                if (isEditMode)
                {
                    return;
                }

                // A sub window is hosted only when the screen is maximized and a host exists; its
                // title omits the suffix used for critical parameters.
                if (deviceScreenMode == DeviceScreenMode.Maximized && subWindowHost != null)
                {
                    string title = CurrentMainViewModel.DeviceTag + " [" + CurrentMainViewModel.DeviceType + " Rev. " + CurrentMainViewModel.DeviceRevision + "]";
                    ISubWindowContent content = await contentBootstrapper.CreateSubWindowContentAsync(message, currentDeviceId, title);

                    // Null content is skipped silently here, with no log entry or popup; non-null
                    // content is shown in the host and kept in the contents list.
                    if (content != null)
                    {
                        subWindowHost.OpenSubWindow(content, ((CommonWindowMessage)message).DeviceScreenViewModel, message.LaunchItemType);
                        this.contents.Add(content);
                    }
                }
                else
                {
                    // In every other case a standalone window is built. Alert simulation gets a
                    // toolbar with no items, while other launch types reuse the items of the main
                    // view model's toolbar.
                    IDeviceScreenToolBarViewModel toolbarViewModel = null;
                    if (message.LaunchItemType == LaunchItemType.AlertSimulation)
                    {
                        toolbarViewModel = new UserNameOnlyToolbarViewModel(this.Logger, this.ErrorHandler, this.deviceScreenBootstrapper.UserContext, null);
                    }
                    else
                    {
                        toolbarViewModel = new UserNameOnlyToolbarViewModel(this.Logger, this.ErrorHandler, this.deviceScreenBootstrapper.UserContext, this.CurrentMainViewModel.DeviceScreenToolBarViewModel.Items);
                    }

                    // The standalone window is titled with WindowLabel instead of the tag, type
                    // and revision string built for the hosted case.
                    var subWindowViewModel = new DeviceScreenSubWindowViewModel(this.Logger, this.ErrorHandler)
                    {
                        DeviceWindowTitle = CurrentMainViewModel.WindowLabel,
                        DeviceTag = CurrentMainViewModel.DeviceTag,
                        DeviceScreenToolBarViewModel = toolbarViewModel,
                    };
                    this.OpenSubWindow(subWindowViewModel, message);
                }
            }
            catch (Exception exception)
            {
                // Failures here are reported under the operation name "OpenDeviceSubWindow" and,
                // unlike the critical-parameters path, nothing is written to the Logger first.
                ErrorHandler.HandleError(
                    "DeviceScreen",
                    "OpenDeviceSubWindow",
                    DeviceScreenResource.ErrorOnOpenningNewWindow,
                    exception,
                    ErrorDisposition.CONTINUE,
                    null,
                    ErrorDisplayType.Popup);
            }
        }
    }
}

/*
 * Sets up and runs the standalone device screen. It handles incoming launcher messages, closing,
 * and opening the transfer-configuration and DD-template sub-windows. HandleDeviceScreenDisplay
 * has to run first: it validates its inputs, stores the providers, context and event aggregator,
 * and then subscribes the two launch handlers to aggregator events. Each launch handler checks its
 * preconditions on the calling thread, then starts a thread-pool task that marshals its window
 * work onto the WPF dispatcher. Receive routes each message through _messageDispatcher by
 * MessageType. Failures on these paths go to ErrorHandler, except argument-validation exceptions,
 * which are thrown outside the try blocks.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.TransferConfig;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceScreens.ViewModel.UtilityViewModel;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Velledex.DeviceScreens
{
    public partial class DeviceScreen
        : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {
        /// <summary>
        /// Runs when ShowTransferConfigWindowEvent is published. It picks the save/cancel services
        /// of whichever view model has an edit in progress and asks a TransferConfigService whether
        /// the requested transfer type may proceed. Only then does it start opening the window in
        /// the background.
        /// </summary>
        private void HandleLaunchTransferConfigWindow(TransferConfigViewSpecifier transferConfigSpecifier)
        {
            // This check sits outside the try, so the ArgumentNullException goes back to the event
            // publisher instead of ErrorHandler.
            if (transferConfigSpecifier == null)
            {
                throw new ArgumentNullException(nameof(transferConfigSpecifier));
            }
            try
            {
                var nodeModelHandler = this.CurrentMainViewModel.DeviceScreenViewModel.GetNodeModelHandler();

                // Stays null when neither view model has an edit in progress, and
                // PendingChangesHandler is then built with null.
                ISaveCancelServices editDownloadSaveCancelService = null;
                var onlineDeviceScreenVm = this.CurrentMainViewModel.OnlineDeviceScreenViewModel as DeviceScreenViewModel;
                var offlineDeviceScreenVm = this.CurrentMainViewModel.OfflineDeviceScreenViewModel as DeviceScreenViewModel;

                // The offline view model is checked first, so if both have edits in progress, the
                // offline save/cancel services are used.
                if (offlineDeviceScreenVm != null && offlineDeviceScreenVm.SaveCancelServices != null && offlineDeviceScreenVm.SaveCancelServices.IsEditInProgress)
                {
                    editDownloadSaveCancelService = offlineDeviceScreenVm.SaveCancelServices;
                }
                else if (onlineDeviceScreenVm != null && onlineDeviceScreenVm.SaveCancelServices != null && onlineDeviceScreenVm.SaveCancelServices.IsEditInProgress)
                {
                    editDownloadSaveCancelService = onlineDeviceScreenVm.SaveCancelServices;
                }

                PendingChangesHandler pendingChangeHandler = new PendingChangesHandler(editDownloadSaveCancelService);

                // A new service is built for every launch and is used here only for the
                // CanTransfer check.
                TransferConfigService transferConfigurationDownloadService = new TransferConfigService(this.Logger, this.ErrorHandler, this.Messenger, this.ElectronicSignatureService, this._deviceScreenAccessServices, nodeModelHandler, pendingChangeHandler);

                // A refused transfer returns quietly, with no log entry and no error shown.
                if (!transferConfigurationDownloadService.CanTransfer(transferConfigSpecifier.TransferType))
                {
                    return;
                }
                this.Logger.Log(new TransferConfigLogEntry("Launching Transfer Config Window", TraceEventType.Information));
                // The task is not awaited, so this method returns before the window work runs.
                // Failures inside OpenTransferConfigSubWindowAsync are handled by its own catch
                // block.
                System.Threading.Tasks.Task.Run(async () => await this.OpenTransferConfigSubWindowAsync(transferConfigSpecifier));
            }
            catch (Exception ex)
            {
                this.Logger.Log(new TransferConfigLogEntry($"Exception occurred during Loop Warning display: {ex.Message}", TraceEventType.Error));
                this.ErrorHandler.HandleError(nameof(DeviceScreen), nameof(HandleLaunchTransferConfigWindow), DeviceScreenResource.ErrorOnOpenningNewWindow, ex, ErrorDisposition.DisplayUnhandledErrorText);
            }
        }

        /// <summary>
        /// Transfer config View handling
        /// </summary>
        /// <param name="transferConfigSpecifier"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "External Requirement, Method in UI Scope and is required")]
        private Task OpenTransferConfigSubWindowAsync(TransferConfigViewSpecifier transferConfigSpecifier)
        {
            // Repeats the caller's guard so the method also rejects null when it is called some
            // other way.
            if (transferConfigSpecifier == null)
            {
                throw new ArgumentNullException(nameof(transferConfigSpecifier));
            }

            // For example, tag "PT-101", type "3051" and revision 7 give "PT-101 [3051 Rev. 7] - "
            // followed by the AmsDeviceManager resource text.
            string windowTitle = this.CurrentMainViewModel.DeviceTag + " [" + this.CurrentMainViewModel.DeviceType + " Rev. " + this.CurrentMainViewModel.DeviceRevision + "] - " + DeviceScreenResource.AmsDeviceManager;

            try
            {
                // The pop-up view model gets an OK button, the Transfer Configuration resource as
                // its second argument, and the specifier and logger.
                TransferConfigPopUpWindowViewModel transferConfigPopUpWindowViewModel = new TransferConfigPopUpWindowViewModel(windowTitle,
                    DeviceScreenResource.TransferConfiguration,
                    PopUpMessageButton.OK,
                    null,
                    false,
                    transferConfigSpecifier,
                    this.Logger);

                TransferConfigWindowMessage transferConfigWindowMessage = new TransferConfigWindowMessage() { View = transferConfigSpecifier.View };

                // Invoke is synchronous: the pool thread waits until the UI thread has run the
                // delegate.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                });
            }
            catch (Exception ex)
            {
                this.Logger.Log(new TransferConfigLogEntry($"OpenTransferConfigSubWindowAsync() - Exception occurred: {ex.Message}", TraceEventType.Error));
                this.ErrorHandler.HandleError(nameof(DeviceScreen), nameof(OpenTransferConfigSubWindowAsync), DeviceScreenResource.ErrorOnOpenningNewWindow, ex, ErrorDisposition.DisplayUnhandledErrorText);
            }

            // The body runs synchronously, so the task is already complete by the time it is
            // returned.
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Updates the device screen icon from the received image bytes.
        /// </summary>
        /// <param name="message">The image bytes.</param>
        private void UpdateDeviceScreenIcon(object message)
        {
            // Any message that is not a byte array, null included, is ignored without logging.
            if (message is byte[] myBytes)
            {
                try
                {
                    // BeginInvoke only queues the delegate, so this catch covers failures in
                    // queuing it, such as a null Application.Current. It does not cover exceptions
                    // thrown later on the UI thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {

                    }), System.Array.Empty<object>());
                }
                catch (Exception ex)
                {
                    this.ErrorHandler.HandleError(this.GetType().Name,
                        nameof(UpdateDeviceScreenIcon),
                        "Error Converting Icon",
                        ex,
                        ErrorDisposition.Critical);
                }
            }
        }

        /// <summary>
        /// Closes the device screen in standalone mode when the host allows it.
        /// </summary>
        public bool Close()
        {
            // The return value tells the host whether closing was started.
            bool result = false;

            // In any mode other than Standalone, nothing is closed and false is returned.
            if (this._deviceScreenMode != DeviceScreenMode.Standalone)
            {
                return result;
            }

            // With no device screen view model there is nothing to consult, so the screen closes
            // right away.
            if (this.CurrentMainViewModel.DeviceScreenViewModel == null)
            {
                result = true;
                this.CloseDeviceScreen(null);
                return result;
            }

            // The view model can refuse the close. The screen then stays open and false is
            // returned.
            if (CurrentMainViewModel.DeviceScreenViewModel.CanHostCloseDeviceScreen())
            {
                result = true;
                this.CloseDeviceScreen(null);
            }
            return result;
        }

        /// <summary>
        /// Handles the DeviceScreen display.
        /// </summary>
        /// <param name="modelProvider">The model provider.</param>
        /// <param name="secondaryModelProvider">The secondary model provider.</param>
        /// <param name="nodeDetailsList">Details of the devices to display.</param>
        /// <param name="deviceScreenNotifier">The notifier.</param>
        /// <param name="modelContext">The model context.</param>
        /// <param name="toolbar">The device toolbar.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="callContext">The call context.</param>
        /// <param name="modelFactory">The model factory.</param>
        /// <exception cref="ArgumentNullException">A required argument is null.</exception>
        public void HandleDeviceScreenDisplay(IDeviceModelProvider modelProvider,
                                  IDeviceModelProvider secondaryModelProvider,
                                  List<INodeDetails> nodeDetailsList,
                                  IDeviceScreenNotifierCallback deviceScreenNotifier,
                                  IModelContext modelContext,
                                  IDeviceScreenToolbar toolbar,
                                  IEventAggregator eventAggregator,
                                  CallContext callContext,
                                  IModelFactory modelFactory)
        {
            #region Validations
            // The checks run in this order, so when several arguments are bad, only the first
            // failing one is reported. secondaryModelProvider and toolbar are never checked.
            if (nodeDetailsList == null)
            {
                throw new ArgumentNullException(nameof(nodeDetailsList));
            }
            else if (nodeDetailsList.Count < 1)
            {
                // An empty list raises InvalidDataException rather than an argument exception.
                throw new System.IO.InvalidDataException("Device Information List cannot be empty!");
            }
            else if (modelContext == null)
            {
                throw new ArgumentNullException(nameof(modelContext));
            }
            else if (deviceScreenNotifier == null)
            {
                throw new ArgumentNullException(nameof(deviceScreenNotifier));
            }
            else if (modelProvider == null)
            {
                throw new ArgumentNullException(nameof(modelProvider));
            }
            else if (callContext == null)
            {
                throw new ArgumentNullException(nameof(callContext));
            }
            else if (modelFactory == null)
            {
                throw new ArgumentNullException(nameof(modelFactory));
            }
            #endregion

            // The context is stored before the mode check, so even a call rejected for the wrong
            // mode replaces _modelContext.
            this._modelContext = modelContext;

            if (this._deviceScreenMode != DeviceScreenMode.Standalone)
            {
                throw new InvalidOperationException("Only Standalone mode can call this function");
            }
            else if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }

            // The aggregator is assigned before the try block because the catch block publishes on
            // it.
            this.DeviceScreenEventAggregator = eventAggregator;
            // Each call creates a new subscription tracker on the supplied aggregator.
            this._uidSubscriptionsTracker = new DeviceScreensSubscriptionTracker(this.DeviceScreenEventAggregator, this.Logger);

            try
            {
                // Whichever provider is on the primary page is stored in _deviceModelProviderLeft
                // and the other in _deviceModelProviderRight; _deviceModelProvider always refers
                // to the primary page provider.
                if (modelProvider.SelectedPage == Page.Primary)
                {
                    this._deviceModelProviderRight = secondaryModelProvider;
                    this._deviceModelProviderLeft = modelProvider;
                    this._deviceModelProvider = this._deviceModelProviderLeft;
                }
                else
                {
                    this._deviceModelProviderRight = modelProvider;
                    this._deviceModelProviderLeft = secondaryModelProvider;
                    this._deviceModelProvider = this._deviceModelProviderRight;
                }
                // Only the first node supplies the device tag used for errors and the stored
                // system id.
                ErrorHandler.DeviceTag = nodeDetailsList?.FirstOrDefault()?.DeviceTag;
                this._deviceScreenErrorCallback = deviceScreenNotifier;
                this._systemId = nodeDetailsList?.FirstOrDefault()?.NodeSystemId;
                this._callContext = callContext;
                this._nodeDetailsList = nodeDetailsList;
                this.CreateScanDeviceProgressTracker(eventAggregator, nodeDetailsList.FirstOrDefault(), modelContext, modelFactory);

                this.DisplayDeviceScreen(nodeDetailsList, modelContext, toolbar);


                // The two subscriptions below are made only when every earlier step succeeded; an
                // exception skips them and goes to the catch.
                this._asyncOperation.Execute(async () => await this.View());

                this.DeviceScreenEventAggregator.GetEvent<ShowTransferConfigWindowEvent>().Subscribe(this.HandleLaunchTransferConfigWindow);
                this.DeviceScreenEventAggregator.GetEvent<ShowDdTemplatesWindowEvent>().Subscribe(this.HandleLaunchDdTemplatesWindow);
            }
            catch (Exception ex)
            {
                // Failed initialization still publishes the completion event, with a null payload,
                // so subscribers see initialization end.
                this.DeviceScreenEventAggregator.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                this.ErrorHandler.HandleError(nameof(DeviceScreen), nameof(HandleDeviceScreenDisplay), DeviceScreenResource.ErrorInitializingDeviceScreen, ex, ErrorDisposition.DisplayTimeExceptionText);
            }
        }

        /// <summary>
        /// Runs when ShowDdTemplatesWindowEvent is published. Unlike the transfer handler, it has
        /// no try/catch, so an exception from logging reaches the publisher.
        /// </summary>
        private void HandleLaunchDdTemplatesWindow(CCS.Client.Interfaces.IView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            this.Logger.Log(new DdTemplateLogEntry("Launching View DD Templates Window", TraceEventType.Information));
            // Fire-and-forget, like the transfer launch: this method returns before the window
            // work runs.
            System.Threading.Tasks.Task.Run(async () => await this.OpenViewDdTemplateSubWindowAsync(view));
        }

        /// <summary>
        /// DD template window handling
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "External Requirement, Method in UI Scope and is required")]
        private Task OpenViewDdTemplateSubWindowAsync(CCS.Client.Interfaces.IView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            // The title is the ViewDdTemplates resource text, a space, and the device tag.
            string windowTitle = DeviceScreenResource.ViewDdTemplates + " " + this.CurrentMainViewModel.DeviceTag;

            try
            {
                // Both the window message and the content view model wrap the same view passed in
                // by the event.
                DdTemplateWindowMessage ddTemplateWindowMessage = new DdTemplateWindowMessage() { View = view };
                DdTemplateContentViewModel ddTemplateContentViewModel = new DdTemplateContentViewModel(this.Logger, this.ErrorHandler, view);

                // Render priority puts the delegate ahead of lower-priority dispatcher work, and
                // Invoke blocks until it has run.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new System.Action(() =>
                {
                }));
            }
            catch (Exception ex)
            {
                DdTemplateLogEntry logEntry = new DdTemplateLogEntry("OpenViewDdTemplateSubWindowAsync() failed.", TraceEventType.Error);
                // The whole exception object is attached to the log entry under the "Exception"
                // key, not just its message.
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
                this.ErrorHandler.HandleError(nameof(DeviceScreen), nameof(OpenViewDdTemplateSubWindowAsync), DeviceScreenResource.ErrorOnOpenningNewWindow, ex, ErrorDisposition.DisplayUnhandledErrorText);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }



        /// <summary>
        /// Property to manage Event Aggregator
        /// </summary>
        private IEventAggregator DeviceScreenEventAggregator
        {
            // Plain access to _eventAggregator with no null check; it stays null until
            // HandleDeviceScreenDisplay assigns it.
            get
            {
                return this._eventAggregator;
            }

            set
            {
                this._eventAggregator = value;
            }
        }

        /// <summary>
        /// Handles the incoming notifications from the ScreenLauncher component.
        /// </summary>
        /// <param name="type">The notification type.</param>
        /// <param name="message">The notification message.</param>
        /// <remarks>
        /// This method handles the notifications received from the ScreenLauncher component.
        /// </remarks>
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "External Requirement, Method in UI Scope and is required")]
        public override void Receive(MessageType type, object message)
        {
            try
            {
                // The handler is looked up by message type and called with the raw message. An
                // exception from the lookup or the handler is reported as critical and not
                // rethrown, so the caller never sees it.
                this._messageDispatcher[type](message);
            }
            catch (Exception ex)
            {
                this.ErrorHandler.HandleError(nameof(DeviceScreen), nameof(Receive), DeviceScreenResource.ErrorOnReceive, ex, ErrorDisposition.Critical);
            }
        }

        
    }
}

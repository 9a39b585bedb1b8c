using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceScreens.View;

namespace Velledex.DeviceScreens
{
   #region Class Definition
        /// <summary>
        /// This class is the entry point for the DeviceScreen screen launcher
        /// This class implements the IDeviceScreenCallback interface for updating the main view 
        /// based on the current selected configuration within the device object
        /// It also implements IUipClosingCallback interface for notification of the UIP closing event 
        /// leading to the update of the main view for the DeviceScreens                   
        /// </summary>
    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {                
        #region UipHostMessageHandler            
        /// <summary>
        /// Method to asynchronously Launch a UIP from a currently loaded profile 
        /// </summary>
        /// <param name="lunchUipPayload">The UIP to be launched refered by a message object</param>
        public async Task LaunchUipAsync(IContent lunchUipPayload)
        {
            if (lunchUipPayload is LaunchUipMessage uipPayload)
            {
                // The launch request runs on a worker thread, so the main screen stays Disabled
                // until RequestLaunchUip returns and is then set back to Visible.
                await Task.Run(() =>
                {
                    if (CurrentMainViewModel != null)
                    {
                        CurrentMainViewModel.MainScreenStatusUpdate(DeviceScreenStatus.Disabled);
                    }

                    // With no UipClientHost the launch is skipped, but the status still cycles
                    // from Disabled back to Visible.
                    var launchUipResult = this.UipClientHost?.RequestLaunchUip(uipPayload.UipToLaunch, this);

                    if (CurrentMainViewModel != null)
                    {
                        CurrentMainViewModel.MainScreenStatusUpdate(DeviceScreenStatus.Visible);
                    }
                });
            }
        }
        #endregion

        #region DeviceScreenCallback Implementation

        /// <summary>
        /// Method to asynchronously update Device Screens Main View for a Configuration if a new configuration is selected
        /// from the DeviceModel navigation screens. It also initializes
        /// the device screens when the Main view is ready to render the main content and populate 
        /// the main content when the navigation data is ready
        /// </summary>
        /// <param name="currentDeviceScreenViewModel">Device Screen View model</param>
        public async Task UpdateDeviceScreenAsync(IDeviceScreenUiViewModel currentDeviceScreenViewModel)
        {
            if (currentDeviceScreenViewModel is DeviceScreenViewModel deviceScreenViewModel)
            {
                // Waits for the view model's own initialization to finish.
                var loadConfigurationStatus = await deviceScreenViewModel.AsyncInitOperation.Task;

                if (loadConfigurationStatus.IsSuccessful)
                {
                    DeviceScreenEventAggregator.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(deviceScreenViewModel);
                    UpdateDeviceScreenViewAsync(deviceScreenViewModel);
                }
                else
                {
                    ErrorHandler.HandleError("DeviceScreen", "LoadDeviceScreen",DeviceScreenResource.ErrorOnDeviceScreensInitialization);
                    // On failure, initialization completion is still published, with a null
                    // payload, and the view is updated with null.
                    DeviceScreenEventAggregator.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                    UpdateDeviceScreenViewAsync(null);
                }
            }
        }

        /// <summary>
        /// Method to handle the payload content based on the type of the content
        /// </summary>
        /// <param name="payload">This holds the payload information</param>
        public void ProcessPayload(IContent payload)
        {
            if (payload is DdTemplateWindowMessage ddViewWindowMessage)
            {
                // A blank ReferenceTag falls back to the generic template title; otherwise the
                // title is the reference-tag title, " - " and the tag.
                string windowTitle = string.IsNullOrWhiteSpace(ddViewWindowMessage.ReferenceTag) ?
                                        Common.LanguageResource.DeviceScreenResource.DDTemplateWindowTitle :
                                        Common.LanguageResource.DeviceScreenResource.ReferenceTagWindowTitle + " - " + ddViewWindowMessage.ReferenceTag;

                DdTemplateContentViewModel viewModel = new DdTemplateContentViewModel(Logger)
                {
                    TableView = ddViewWindowMessage.TableView
                };

                // Added the container work to avoid the app crash and using async operation fires Access is denied exception
                CurrentMainView.DdTemplateInfoWindowContainer.QueueWork(null, () =>
                {
                    new ViewDdTemplateDialog(Logger)
                    {
                        Title = windowTitle,
                        DataContext = viewModel,
                        Owner = GetParentWindow(ddViewWindowMessage.DeviceScreenViewModel),
                        Icon = CurrentMainView.Icon,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.ShowAsDialogToOwner();
                });
            }
            else if (payload is UidActionMessage uidActionWindowMessage)
            {
                IUidActionContentViewModel viewModel = uidActionWindowMessage.UidActionScreenViewModel;

                // Dispatcher.Invoke creates the window on the UI thread, which WPF requires.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var dialog = new DeviceScreenMethodView
                    {
                        DataContext = viewModel,
                        Owner = GetParentWindow(viewModel.ViewModel)
                    };

                    // A non-blocking action drops the Owner, so the dialog does not stay tied to
                    // its parent window.
                    if (!uidActionWindowMessage.ClientInvokeActionSpecifier.IsBlocking)
                    {
                        dialog.Owner = null;
                    }

                    // Is a subWindow?
                    if (viewModel.ViewModel is ISubWindowContent)
                    {
                        (viewModel.ViewModel as ISubWindowContent).UpdateDeviceStatus(DeviceScreenStatus.Disabled);
                    }
                    else
                    {
                        // Without an ISubWindowContent, the whole main screen is disabled instead
                        // of only the sub-window; CloseNotificationCallback later restores the
                        // same target.
                        CurrentMainViewModel.MainScreenStatusUpdate(DeviceScreenStatus.Disabled);
                    }

                    dialog.Show();

                    if (viewModel.DeviceScreenActionViewModel != null)
                    {
                        // The callback must be registered before the command executes, so that a
                        // quickly finishing action can still close the dialog and restore the
                        // status.
                        viewModel.DeviceScreenActionViewModel.RegisterCloseNotificationCallback(CloseNotificationCallback, dialog);
                        viewModel.DeviceScreenActionViewModel.InvokeActionCommand.Execute(null);
                    }
                });
            }
        }

        #endregion

        #region ActionCallback Implementation

        /// <summary>
        /// This method is a callback action for the UidViewModel to indicate the close of the UID action 
        /// viewer screen either after the completion of blocking operation or based on user selection
        /// </summary>
        /// <param name="state">Action state while closing the action program</param>
        /// <param name="viewModel">UidActionViewModel to update the status on the close of the window</param>
        private void CloseNotificationCallback(ActionStateEnum state, object viewModel)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                DeviceScreenStatus deviceStatus;

                // Only a Completed action returns the screen to Enabled; every other state,
                // including failure or cancellation, leaves it Visible.
                if (state == ActionStateEnum.Completed)
                {
                    deviceStatus = DeviceScreenStatus.Enabled;
                }
                else
                {
                    deviceStatus = DeviceScreenStatus.Visible;
                }

                // viewModel is the dialog registered with RegisterCloseNotificationCallback, so
                // this cast assumes the callback is only registered with a DeviceScreenMethodView;
                // any other object throws InvalidCastException.
                var methodView = (DeviceScreenMethodView)viewModel;

                // The cast requires the dialog's DataContext to be a
                // DiscreetUidActionScreenContentViewModel; it must run before DataContext is
                // cleared at the end of this method.
                var viewModelObject = (DiscreetUidActionScreenContentViewModel)methodView.DataContext;

                var asyncResult = viewModelObject.AsyncResultObject;

                // The third argument marks success, which is true only for the Completed state.
                var status = new Status(state, StatusType.ActionState, state == ActionStateEnum.Completed);

                // Check if I'm contained by a sub-window
                if (viewModelObject.ViewModel is ISubWindowContent)
                {
                    (viewModelObject.ViewModel as ISubWindowContent).UpdateDeviceStatus(deviceStatus);
                }
                else
                {
                    CurrentMainViewModel.MainScreenStatusUpdate(deviceStatus);
                }

                // Close the uid action and update the parent status after the current action
                ((Window)methodView).Close();

                // Runs after Close but still reads methodView.DataContext, which is only set to
                // null at the end of this method, so this call must stay ahead of that line.
                UpdateParentStatus(methodView.DataContext as IUidActionContentViewModel, deviceStatus, status);

                // Completes the waiting async result only after the screen status has been
                // restored and the dialog closed, so a waiter resumes with the screens already
                // updated.
                asyncResult?.SetAsCompleted(status);

                // Sleep Added for the Ui render
                System.Threading.Thread.Sleep(500);

                // Dispose the uidActionIViewmodel instance to release the resource.
                var disposableViewModel = methodView.DataContext as IDisposable;

                if (disposableViewModel != null)
                {
                    // Disposal is queued rather than done inline, so the view model is not
                    // disposed while this dispatcher callback is still running.
                    QueueWork(null, (WorkEventArgs) => disposableViewModel.Dispose(), (completeEventArgs) => { });
                }

                // Clearing DataContext drops the dialog's reference to the view model; this must
                // stay the last step because the steps above read DataContext.
                methodView.DataContext = null;
            });
        }
        #endregion
    }
    
    #endregion

}

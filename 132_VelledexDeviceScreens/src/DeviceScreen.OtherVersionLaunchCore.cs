using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Client.Interfaces.ConfigurationProvider;
using Velledex.CCS.Client.Interfaces.EventHandling;
using Velledex.CCS.Client.Interfaces.StatusProvider;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ConfigMethod;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceModel.Core;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// Device Screen class
    /// </summary>
    public partial class DeviceScreen : ScreenLauncher, Interfaces.IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {
        /// <summary>
        /// This asynchronous method launches the device screen.
        /// </summary>
        /// <param name="args"></param>
        protected override async Task LaunchCoreAsync(DeviceScreenArgs args)
        {
            // Launches are refused while the status text equals the method-running resource
            // string. The check compares text, so it depends on the current language resource.
            if (CurrentMainViewModel.DeviceStatus != Common.LanguageResource.DeviceScreenResource.StatusMethodRunning)
            {
                IUipInformation uipInformation = DeviceModelProvider.GetUipInformation(ConnectionId, args.UipId);

                // Stops here when the device model has no UIP for the given id, so
                // LaunchUipSpecifier is never built with null information.
                if (uipInformation == null)
                {
                    ErrorHandler.HandleError("DeviceScreen2", nameof(OpenDeviceUipSubWindow), DeviceScreenResource.ErrorOnOpenningNewWindow, 
                                             new Exception("Failed to launch the UIP"));
                    return;
                }

                LaunchUipSpecifier launchUipSpecifier = new LaunchUipSpecifier(ConnectionId, uipInformation, args.UipContext, UipHostingProvider, this, this, args.UipLabel, LaunchSource.UnsolicitedInvocation);
                var result = await UipRendererProvider.LaunchAsync(launchUipSpecifier);

                if (result.Status.IsSuccessful == true)
                {
                    // The handler is kept only when the launch succeeds, so a failed launch leaves
                    // any earlier handler in place.
                    UipHandler = result.UipHandler;
                }
                else
                {
                    ErrorHandler.HandleError("DeviceScreen1", nameof(OpenDeviceUipSubWindow), DeviceScreenResource.ErrorOnOpenningNewWindow, 
                                             new Exception("Failed to launch the UIP"));
                }
            }
            else
            {
                base.PopUpMessageHandler(DeviceScreenResource.ActionInProgress, 
                                         DeviceScreenResource.DeviceAccessTitle, 
                                         PopUpMessageButton.OK, 
                                         PopoUpMessageSeverity.Warning);
            }
        }

        /// <summary>
        /// This method displays error message in UI.
        /// </summary>
        /// <param name="titleHeader"> Heading or header text of the error message.</param>
        /// <param name="header"> Header text of error message dialog box.</param>
        /// <param name="errorMessage"> User friendly error message to render it in UI</param>
        /// <param name="ex"> Actual exception occured while executing any code in device screen module.</param>
        public override void DisplayErrorMessage(string titleHeader, string header, string errorMessage, Exception ex)
        {
            // Only the message and header reach the user. The title and exception are not shown.
            base.PopUpMessageHandler(errorMessage, header, PopUpMessageButton.OK, PopoUpMessageSeverity.Error);
        }

        /// <summary>
        /// Displays new CommonSubWindow displaying the content specified in the UidLabel Specifier.
        /// Asynchronous method to load view model and prepare the new subwindow for load.
        /// </summary>
        /// <param name="subWindowMessage">Subwindow message section to open Subwindow on receiving UID or Action</param>
        protected override async Task OpenDeviceUipSubWindow(SubWindowMessage subWindowMessage)
        {
            DeviceScreenSubWindowViewModel dvnSubWindowViewModel = new DeviceScreenSubWindowViewModel(subWindowMessage.SubWindowContainerTitle, Title, subWindowMessage.DeviceScreenViewModel);

            DeviceScreenWindow subWindow = new DeviceScreenWindow(dvnSubWindowViewModel, subWindowMessage.IsModeless)
            {
                Owner = GetParentWindow(subWindowMessage.DeviceScreenViewModel),
                Icon = this.CurrentMainView.Icon
            };

            // ConfigureAwait(true) brings the code back to the UI thread, which ShowSubWindow
            // needs in order to touch the window.
            await LoadViewModel(subWindow, dvnSubWindowViewModel, subWindowMessage).ConfigureAwait(true);
            if (SubWindowsList.Contains(subWindow))
            {
                subWindow.ShowSubWindow();
            }
        }

        /// <summary>
        /// Launches new DeviceScreenSubWindow.
        /// </summary>
        /// <param name="subWindowMessage">Contains sub-window information.</param>
        protected override async Task LaunchSubWindow(SubWindowMessage subWindowMessage)
        {
            DeviceScreenSubWindowViewModel dvnSubWindowViewModel =
            new DeviceScreenSubWindowViewModel(subWindowMessage.SubWindowContainerTitle, Title, subWindowMessage.DeviceScreenViewModel);

            DeviceScreenWindow subWindow = new DeviceScreenWindow(dvnSubWindowViewModel, subWindowMessage.IsModeless)
            {
                Owner = GetParentWindow(subWindowMessage.DeviceScreenViewModel),
                Icon = this.CurrentMainView.Icon
            };

            await LoadViewModel(subWindow, dvnSubWindowViewModel, subWindowMessage).ConfigureAwait(true);
            if (SubWindowsList.Contains(subWindow))
            {
                subWindow.ShowSubWindow();
            }
        }

        /// <summary>
        /// Sets the state of sub-window to DeviceScreenSubWindowMode that can be used to release the private handles.
        /// </summary>
        /// <param name="subWindow">Sub-window for which the subwindow mode needs to be released.</param>
        /// <param name="parentViewModel">Parent view model that is holding the sub-window parent</param>
        protected override void RemoveSubWindow(DeviceScreenWindow subWindow, object parentViewModel = null)
        {
            // When a parent view model other than the main view's DataContext is given, the window
            // to remove is looked up by content. Single throws unless exactly one sub-window
            // matches.
            if (((Window)this.CurrentMainView).DataContext != parentViewModel && parentViewModel != null)
            {
                subWindow = this.SubWindowsList.Single(dvnSubWindowViewModel => (dvnSubWindowViewModel.DataContext as DeviceScreenSubWindowViewModel).DeviceScreenContentViewModel == parentViewModel);
            }

            this.SubWindowsList.Remove(subWindow);

            // A sub-window whose parent is the main device screen returns focus to the main view.
            // Other sub-windows return focus to the window found for their parent view model.
            Window parentWindow = subWindow.ViewModel.ParentViewModel.DeviceScreenType == DeviceScreenViewType.DeviceScreenView ? 
                                                                                          this.CurrentMainView :
                                                                                          GetParentWindow(subWindow.ViewModel.ParentViewModel);

            // Modal mode is released before focus moves so the parent can take input again.
            subWindow.UpdateSubWindowMode(false);

            if (parentWindow != null)
            {
                parentWindow.Focus();
            }
            else
            {
                // The sub-window is closed only when no parent window is found. Otherwise it stays
                // open and only focus moves to the parent.
                subWindow.Close();
            }
        }

        /// <summary>
        /// Loads the content of the sub-window.
        /// </summary>
        /// <param name="dvnSubWindow">Device Screen Window used to display the content</param>
        /// <param name="subWindowContentViewModel">Sub-window view model the content is added to</param>
        /// <param name="subWindowMessage">Container with information required to prepare the content.</param>
        private async Task LoadViewModel(DeviceScreenWindow dvnSubWindow, IDeviceScreenSubWindowViewModel subWindowContentViewModel, SubWindowMessage subWindowMessage)
        {
            ISubWindowContent subWindowContent = await GetViewModelContent(subWindowMessage).ConfigureAwait(true);

            // If content fails to load, the window is closed before it is added to the tracking
            // lists, so those lists never hold a failed window.
            if (subWindowContent == null || subWindowContent.IsRendererFailed == true)
            {
                // Since the content load fails, we need to close the subwindow.
                dvnSubWindow.Close();
                return;
            }

            subWindowContentViewModel.AddContent(subWindowContent);
            dvnSubWindow.UpdateSubWindowMode(subWindowContent.IsModal);

            // The size rule applies to method, alert-method and action-method content only when
            // rendering succeeded; unsolicited action content always gets it, because the
            // renderer-failure check does not cover that branch.
            if ((subWindowContent.IsRendererFailed == false &&
                 (subWindowMessage.LaunchItemType == LaunchItemType.MethodUid ||
                  subWindowMessage.LaunchItemType == LaunchItemType.AlertMethodUid ||
                  subWindowMessage.LaunchItemType == LaunchItemType.ActionMethodUid)) ||
                subWindowMessage.LaunchItemType == LaunchItemType.UnsolActionMethodUid)
            {
                dvnSubWindow.MinWidth = 400;
                dvnSubWindow.MinHeight = 200;
                dvnSubWindow.SizeToContent = SizeToContent.WidthAndHeight;
            }

            // The window and its content are added together at the end, so both lists hold the
            // same number of entries for each successful load.
            SubWindowsList.Add(dvnSubWindow);
            _subWindowContentList.Add(subWindowContent);
        }

        /// <summary>
        /// Prepares the sub-window to be placed on the sub-window host container. This method is a part of the split that needs to be performed to display new window.
        /// </summary>
        /// <param name="subWindowMessage">Information used to construct the subwindow.</param>
        private async Task<ISubWindowContent> GetViewModelContent(SubWindowMessage subWindowMessage)
        {
            ISubWindowContent subWindowContent;

            if (subWindowMessage.LaunchItemType == LaunchItemType.MethodUid)
            {
                subWindowContent = await this._methodLauncher.LaunchMethodContent(subWindowMessage.DeviceScreenViewModel, subWindowMessage.UidId, subWindowMessage.IsModeless).ConfigureAwait(true);
            }
            else if (subWindowMessage.LaunchItemType == LaunchItemType.AlertMethodUid)
            {
                subWindowContent = await this._methodLauncher.LaunchAlertMethodContent(subWindowMessage.DeviceScreenViewModel, subWindowMessage.UidId, subWindowMessage.IsModeless).ConfigureAwait(true);
            }
            else if (subWindowMessage.LaunchItemType == LaunchItemType.ActionMethodUid)
            {
                // For action methods the launcher returns an id that replaces UidId on the
                // message, and the view model already on the message serves as the window content.
                subWindowMessage.UidId = await this._methodLauncher.LaunchActionMethodContentAsync(subWindowMessage.DeviceScreenViewModel, subWindowMessage.Action, subWindowMessage.IsModeless).ConfigureAwait(true);
                subWindowContent = subWindowMessage.DeviceScreenViewModel;
            }
            else if ((subWindowMessage.LaunchItemType & LaunchItemType.UnsolActionMethodUid) == LaunchItemType.UnsolActionMethodUid)
            {
                // ConfigureAwait(true) here means the code below, including the view construction
                // in LaunchActionMethods, resumes on the captured context, like the other
                // branches.
                UValueContentViewModel unsolContent = await this._methodLauncher.LaunchUnsolicitedUidViewAsync(subWindowMessage.DeviceScreenViewModel, subWindowMessage.UidId, subWindowMessage.IsModeless).ConfigureAwait(true);
                UnsolicitedUidActionScreenContentContentViewModel unsolicitedScreenContentViewModel = new UnsolicitedUidActionScreenContentContentViewModel(unsolContent, subWindowMessage);

                if (subWindowMessage.Action != null)
                {
                    LaunchActionMethods(unsolicitedScreenContentViewModel, subWindowMessage, new List<ActionId> { subWindowMessage.Action.Id });
                }
                else
                {
                    LaunchActionMethods(unsolicitedScreenContentViewModel, subWindowMessage);
                }

                subWindowContent = unsolicitedScreenContentViewModel;

                // Registering the content loaded callback, in-case the underlying UXC is not able to determine the state(invalid/valid) of the Unsolicited UID.
                unsolContent.RegisterContentLoadedCompleteCallback(subWindowMessage.ContentLoadCompleteCallback);
            }
            else
            {
                subWindowContent = await this._methodLauncher.LaunchUidViewAsync(subWindowMessage.DeviceScreenViewModel, subWindowMessage.UidId, subWindowMessage.IsModeless).ConfigureAwait(true);
            }

            return subWindowContent;
        }

        /// <summary>
        /// Launches UnsolicitedUid action methods.
        /// </summary>
        /// <param name="unsolUidActionContentViewModel">Content view model requesting UnsolicitedUid action methods.</param>
        /// <param name="subWindowMessage">Information used to construct the subwindow.</param>
        /// <param name="actionMethodIds">List of actionMethodIds</param>
        private void LaunchActionMethods(UnsolicitedUidActionScreenContentContentViewModel unsolUidActionContentViewModel, SubWindowMessage subWindowMessage, List<ActionId> actionMethodIds = null)
        {
            // Copies the requested ids, or all ids the view model reports, so the loop works on
            // its own list. An empty list launches nothing.
            List<ActionId> actionMethodIdsInternal = actionMethodIds != null ? new List<ActionId>(actionMethodIds) : new List<ActionId>(unsolUidActionContentViewModel.ActionIds);

            foreach (var actionId in actionMethodIdsInternal)
            {
                // Each id is looked up in the view model's ActionIds, and the index it gives is
                // used to pick the matching entry in ActionViewModels, so the two lists must stay
                // in the same order.
                uint actionindex = unsolUidActionContentViewModel.ActionIds.IndexOf(actionId);
                string label = ((ActionMethodUxcViewModel)unsolUidActionContentViewModel.ActionViewModels[(int)actionindex]).Label;
                UidActionContentViewModel uidActionContentViewModel = this._methodLauncher.LaunchActionMethodContent(subWindowMessage.DeviceScreenViewModel, unsolUidActionContentViewModel.ActionViewModels[(int)actionindex], false, label, actionId);

                DeviceScreenMethodView actionView = new DeviceScreenMethodView()
                {
                    DataContext = unsolUidActionContentViewModel
                };

                // The key is the view model's ActionId, not the loop's actionId, so when several
                // ids are launched TryAdd keeps only the first view under that key.
                this._unsolUids.TryAdd(unsolUidActionContentViewModel.ActionId, actionView);

                if (unsolUidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    unsolUidActionContentViewModel.DeviceScreenActionViewModel.RegisterCloseNotificationCallback(this.ShowUnsolicitedUiView, actionView);
                }
            }
        }

        /// <summary>
        /// Shows unsolicited UI view of the method.
        /// </summary>
        /// <param name="state">Identifies if the method has been closed</param>
        /// <param name="methodView">Actual method view</param>
        private void ShowUnsolicitedUiView(ActionStateEnum state, object methodView)
        {
            var scw = (DeviceScreenMethodView)methodView;
            // The ActionId is read by reflection as a public instance property declared on the
            // DataContext's own type. If that type does not declare it, GetProperty returns null
            // and the call throws before the try block.
            var actionId = (ActionId)scw.DataContext.GetType().
                           GetProperty(nameof(UnsolicitedUidActionContentViewModel.ActionId), BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public).GetValue(scw.DataContext);

            // The launcher is told about the state change before the view is shown, and even if
            // showing the view fails.
            InformLauncherToManageMethodAction(state);

            try
            {
                // A view that is already loaded or visible is only brought forward. Otherwise it
                // is shown as a free-standing, centred window with no owner, so it does not depend
                // on a parent window that may be gone.
                if (scw.IsLoaded == true || scw.IsVisible == true)
                {
                    scw.Activate();
                }
                else
                {
                    scw.ShowInTaskbar = true;
                    scw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    scw.Owner = null;
                    scw.Show();
                }
            }
            catch (Exception ex)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(ShowUnsolicitedUiView), "Failed to display Unsolicited UI",
                                              ex, ErrorDisposition.SendToUsers, null, ErrorDisplayType.Show);
                // If the view cannot be shown, its entry is dropped so the id is not left pointing
                // at a view that was never displayed.
                this._unsolUids.TryRemove(actionId, out _);
            }
        }
    }
}

namespace Velledex.DeviceScreens
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;


    using CCS.Client.Interfaces;
    using CCS.Common.Logging.Interfaces;
    using CCS.UipHosting.Interfaces;

    using Common;
    using Common.LanguageResource;
    using Common.Logging;
    using Common.Messages;
    using Common.ViewModels;

    using DeviceUI.Actions.Bootstrapping;
    using DeviceUI.UidRenderer.Common;

    using Interfaces;

    using View;

    using Velledex.DeviceScreens.Common.Interfaces;
    using ViewModel;
    using ViewModel.ContentViewModel;
    using DeviceUI.UidRenderer.Interfaces;
    using CCS.Common.Subscription.Interfaces;
    using Velledex.DeviceModel.Core;
    using CCS.Common.Status;
    using CCS.Common.Async;

    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {
        /// <summary>
        /// async void: callers cannot await this close or observe its exceptions; everything after
        /// an await runs later.
        /// </summary>
        public async void CloseDeviceScreen(object instanceId)
        {
            // An unsolicited or method screen owns its own close, so this returns early and skips
            // the parent notification, host close and subscription log.
            if (_deviceScreenMode == DeviceScreenMode.Unsolicited && _unsolicitedScreen != null)
            {
                _unsolicitedScreen.CloseDeviceScreen();
                return;
            }

            if (_deviceScreenMode == DeviceScreenMode.Method && _methodScreen != null)
            {
                _methodScreen.CloseDeviceScreen();
                return;
            }

            // After we close the form, try close the main window nicely.
            if (CurrentMainView != null)
            {
                // Close must run on the UI thread; awaiting the dispatcher operation makes the
                // window close before the parent is told.
                await Application.Current.Dispatcher.BeginInvoke(
                    new Action(CurrentMainView.Close));
            }

            // Runs even when there is no main view.
            _parentCallback.DeviceScreenHasClosed(this, instanceId);

            if (_uidHost != null)
            {
                await _uidHost.CloseUipAsync();

                // Cleared so a repeated close does not close the same host twice.
                _uidHost = null;
            }

            // Counted after closing, so a non-zero value shows subscriptions still open once the
            // screen is gone.
            int numberOfSubscriptions = ViewModelsSubscription.SubscriptionIds().Count();
            Logger.Log(new DeviceScreensSubscriptionTrackerLogEntry($"OnWindowClosed: number of subscriptions = [{numberOfSubscriptions}]", TraceEventType.Information));
        }

        public async Task ShowSubWindowContentAsync(DeviceScreenWindow deviceWindow, IDeviceScreenSubWindowViewModel deviceScreenSubWindowVm, SubWindowMessage windowMessage)
        {
            if (deviceWindow == null)
            {
                throw new ArgumentNullException("deviceWindow");
            }

            if (deviceScreenSubWindowVm == null)
            {
                throw new ArgumentNullException("deviceScreenSubWindowVm");
            }

            if (windowMessage == null)
            {
                throw new ArgumentNullException("windowMessage");
            }

            try
            {
                // Title example: tag "PT-101", type "3051", revision "7" gives "PT-101 [3051 Rev.
                // 7]".
                ISubWindowContent content = await _subWindowContentFactory.CreateSubWindowContentAsync(windowMessage, _stepsComputeService, CurrentMainViewModel.DeviceTag + " [" + CurrentMainViewModel.DeviceType + " Rev. " + CurrentMainViewModel.DeviceRevision + "]");
                // Render priority applies the content and activates the window before the next
                // render pass.
                await Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    deviceWindow.SubWindowContent = content;
                    deviceWindow.ActivateWindowIfPossible();
                }));
            }
            catch (Exception e)
            {
                // Failures are reported in the notification area and not rethrown, so callers
                // never see them.
                ErrorHandler.HandleError("DeviceScreen", "GenerateSubWindowContent", DeviceScreenResource.ErrorOnOpenningNewWindow, e, ErrorDisposition.Continue, null, ErrorDisplayType.NotificationArea);
            }
        }
    }
}

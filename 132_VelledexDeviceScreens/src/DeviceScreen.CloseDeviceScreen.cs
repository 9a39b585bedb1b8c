/*
 * Shuts down a device screen in a fixed order: it closes the main view on the UI thread, reports
 * the closure through the error callback, closes and drops the UIP handler, and then logs how many
 * subscriptions the tracker still holds.
 */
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
        /// Being async void, callers cannot await this method, so the work after the first await
        /// finishes after the call has already returned.
        /// </summary>
        public async void CloseDeviceScreen(object instanceId)
        {
            // After we close the form, try close the main window nicely.
            if (CurrentMainView != null)
            {
                // Close is marshalled onto the application dispatcher, and awaiting the operation
                // waits until the window has actually closed.
                await Application.Current.Dispatcher.BeginInvoke(
                    new Action(CurrentMainView.Close));
            }

            _deviceScreenErrorCallback.DeviceScreenHasClosed(this, instanceId);

            if (_uipHandler != null)
            {
                await _uipHandler.CloseUipAsync();

                // Clearing the field makes a repeated call skip closing the handler a second time.
                _uipHandler = null;
            }

            // The count is taken after everything else has closed, so the log shows the
            // subscriptions still left open.
            int numberOfSubscriptions = _uidSubscriptionsTracker.SubscriptionIds().Count();
            Logger.Log(new DeviceScreensSubscriptionTrackerLogEntry($"OnWindowClosed: number of subscriptions = [{numberOfSubscriptions}]", TraceEventType.Information));
        }

    }
}

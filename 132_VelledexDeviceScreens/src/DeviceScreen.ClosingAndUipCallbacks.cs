/*
 * Tears down a device screen and answers the hosting layer's close and error callbacks.
 * Sub-windows are dropped from two tracking collections: the content list and the list of their
 * windows. The host is told when the screen closes. Disposal releases resources in a way that
 * depends on the screen's mode. The hosting callbacks always allow closing and complete at once on
 * errors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;

namespace Velledex.DeviceScreens
{
    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {




    
        /// <summary>
        /// To Handle Messages of type UidBase.
        /// </summary>
        /// <returns>Return Bool , indicating sucessfully added or gave a focus to existing ui </returns>
    

        private void RemoveSubWindowFromTheList(ISubWindowContent contentViewModel)


        {
            // Argument checks sit outside the try block, so these exceptions reach the caller
            // instead of the error handler.
            if (contentViewModel == null)
            {
                throw new ArgumentNullException(nameof(contentViewModel));
            }
            if (!(contentViewModel is IContent))
                throw new ArgumentException($"{nameof(contentViewModel)} must be an IContent");
            try
            {
                // Matching is by reference identity, so an equal but distinct content object is
                // left in the list.
                if (_subWindows.Any(content => ReferenceEquals(content, contentViewModel)))
                {
                    _subWindows.Remove(contentViewModel); 
                }

                 // The window is resolved even if the content was not in the list, so a tracked
                 // window can still be removed.
                 Window screenWindow = GetWindow(contentViewModel as IContent);
                 if (screenWindow is DeviceScreenWindow)
                {
                    SubWindowsList.Remove(screenWindow as DeviceScreenWindow);
                }
             }
            catch (Exception ex)
            {
                // Any failure while removing is reported as recovered and not rethrown.
                ErrorHandler.HandleError(nameof(DeviceScreen), nameof(RemoveSubWindowFromTheList), DeviceScreenResource.ErrorOnRemoveSubwindow, ex, ErrorDisposition.Recovered);
            }

        }
        /// <summary>
        /// To Notify Host that the device screen has closed
        /// </summary>
        private void NotifyHostWindowIsClosing(object message)
        {
            try
            {
                // The host receives this screen with a null second argument.
                _deviceScreenErrorCallback.DeviceScreenHasClosed(this, null);
            }
            catch (Exception exception)
            {
                // A failure to notify the host is reported with the terminate disposition, unlike
                // removal errors.
                ErrorHandler.HandleError(nameof(DeviceScreen), nameof(NotifyHostWindowIsClosing),
                    "Failed to notify host", exception, ErrorDisposition.Terminate);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SubWindowsList?.Clear();
                // The main view is cleared only when no actions remain in the list.
                if (!ActionsList.Any())
                {
                    CurrentMainView = null;
                }
                _subWindows?.Clear();
                _asyncOperation?.Dispose();
                ScanDeviceProgressTracker.Dispose();
                // In the default mode the messenger is only unregistered from this screen. In any
                // other mode, the view model, messenger and error handler are disposed and their
                // references cleared.
                if (_deviceScreenMode == default(DeviceScreenMode))
                {
                    Messenger?.Unregister(this);
                }
                else
                {
                    CurrentMainViewModel?.Dispose();
                    CurrentMainViewModel = null;
                    Messenger?.Dispose();
                    Messenger = null;
                    ErrorHandler?.Dispose();
                }
                // The dispatcher is cleared in every mode.
                _messageDispatcher.Clear();
            }
        }

        /// <summary>
        /// The system and instance ids are ignored, and an already completed Okay status is
        /// returned.
        /// </summary>
        public Task<Status> OnUipClosingAsync(SystemId systemId, IUipInstanceId uipInstanceId)
        {
            // Allow close always
            return Task.FromResult(new Status(null, StatusType.Okay, true));
        }

        /// <summary>
        /// Error notifications are accepted without any action.
        /// </summary>
        public Task OnUipErrorAsync(IUipErrorInformation uipErrorNotification)
        {
            return Task.CompletedTask;
        }

    }
}

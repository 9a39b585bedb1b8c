// Left out of the build (see the project file): the second and third copies of members DeviceScreen declares in
// DeviceScreen.3.cs (OnUidActionCompleted(object)), .4.cs (OnUidActionCompleted(ActionStateEnum, object)) and .6.cs
// (RemoveSubWindowFromTheList); moved here unchanged from DeviceScreen.5.cs and .6.cs.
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
    public partial class DeviceScreen
    {
        // From DeviceScreen.5.cs:
		/// <summary>
		///     Handle the completion of a UID action.
		/// </summary>
		/// <param name="message">the message contains the unsolicited action view model.</param>
		private void OnUidActionCompleted(object message)
		{
			if (message == null)
				throw new ArgumentNullException(nameof(message));

			if (!(message is Velledex.DeviceScreens.ViewModel.ContentViewModel.UnsolicitedUidActionScreenContentContentViewModel))
				throw new InvalidDataException("message is not UnsolicitedUidActionScreenContentContentViewModel");

			// The type was checked above, so this cast cannot fail.
			Velledex.DeviceScreens.ViewModel.ContentViewModel.UnsolicitedUidActionScreenContentContentViewModel _message = (Velledex.DeviceScreens.ViewModel.ContentViewModel.UnsolicitedUidActionScreenContentContentViewModel)message;

			try
			{
				// Closing the sub window touches UI objects, so it runs on the dispatcher and
				// waits until it is done.
				Application.Current.Dispatcher.Invoke(() => { CloseUnsolicitedActionScreenSubWindow(_message); });
			}
			catch (Exception ex)
			{
				Velledex.DeviceScreens.ErrorHandler.HandleError("DeviceScreen", "OnUidActionCompleted", "Launch Method Error", ex);
			}
		}

        // From DeviceScreen.5.cs:
		/// <summary>
		///     Remove Sub Window from the List
		/// </summary>
		/// <param name="contentViewModel">View model for the content to be removed</param>
		private void RemoveSubWindowFromTheList(ISubWindowContent contentViewModel)
		{
			if (contentViewModel == null)
				throw new ArgumentNullException(nameof(contentViewModel));

			try
			{
				// The content is removed from cl whatever the mode, so later pause, resume and
				// close calls no longer reach it.
				if (cl.Any(s => s == contentViewModel))
				{
					cl.Remove(contentViewModel);
				}

				// In full windows mode the other screen owns the sub windows, so closing is passed
				// to it and the local window list is left untouched.
				if (cm == DeviceScreenMode.FullWindowsMode && co != null)
				{
					co.CloseSubWindow(contentViewModel);
					return;
				}

				DeviceScreenWindow deviceScreenSubWindow = null;

				// SubWindowsList is changed on the UI thread, so removal runs through the
				// dispatcher.
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
				{
					deviceScreenSubWindow = SubWindowsList?.FirstOrDefault(w => w.Content == contentViewModel);

					if (deviceScreenSubWindow != null)
						SubWindowsList.Remove(deviceScreenSubWindow);

					CleanupParameters();
				}));
			}
			catch (Exception ex)
			{
				Velledex.DeviceScreens.ErrorHandler.HandleError("DeviceScreen", "RemoveSubWindowFromTheList", DeviceScreenResource.ErrorOnRemoveSubwindow, ex);
			}
		}

        // From DeviceScreen.6.cs:
        private void OnUidActionCompleted(ActionStateEnum res, object result)
        {
            try
            {
                // The result is released only when it implements IDisposable; any other result, or
                // null, is ignored, and a failing Dispose goes to the error handler.
                var scanDeviceUidProgress = result as IDisposable;

                if (scanDeviceUidProgress != null)
                {
                    scanDeviceUidProgress.Dispose();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(nameof(DeviceScreen), "OnUidActionCompleted", "Method Complete Error", ex);
            }
        }

        // From DeviceScreen.6.cs:
    /// <summary>
    /// When a recieved actionId is done, this method is called to remove the corresponding method from the action dictionary
    /// </summary>
    private void OnUidActionCompleted(object message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            if (!(message is ActionId))
            {
                throw new InvalidDataException("message is not ActionId");
            }
            ActionId actionId = message as ActionId;
            // Any failure while removing or dispatching is passed to the error handler and never
            // thrown back to the sender of the message.
            try
            {
                // Only a successful removal with a non-null view goes on; an id that is not in the
                // dictionary, or that was already removed, is ignored without error.
                if (this.cr.TryRemove(actionId, out var deviceScreenMethodView) && deviceScreenMethodView != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (deviceScreenMethodView != null)
                        {
                            return;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(nameof(DeviceScreen), "Close Unsolicited UI Action View", "Unsolicited UI Action Error", ex);
            }
        }
    }
}

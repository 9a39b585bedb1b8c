using Velledex.CCS.Common.Actions;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Velledex.DeviceScreens
{
	/// <summary>
	///     Represents a devcie screen, the device screen will dispaly differnet screen content depending on its type
	/// </summary>
	public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
	{
		/// <summary>
		///     Show a new device screen sub window
		/// </summary>
		/// <param name="deviceScreenSubWindowVm">view model for the device screen sub window</param>
		/// <param name="windowMessage">manager info for the device screen sub window</param>
		private void ShowDeviceScreenSubWindow(DeviceScreenSubWindowViewModel deviceScreenSubWindowVm, SubWindowMessage windowMessage)
		{
			if (deviceScreenSubWindowVm == null)
				throw new ArgumentNullException(nameof(deviceScreenSubWindowVm));

			if (windowMessage == null)
				throw new ArgumentNullException(nameof(windowMessage));

			try
			{
				DeviceScreenWindow deviceScreenSubWindow = null;

				// if need to be maximized
				var itemToMaximize = windowMessage.LaunchItemType == LaunchItemType.UidScreen ||
									 windowMessage.LaunchItemType == LaunchItemType.DeviceScreen ||
									 windowMessage.LaunchItemType == LaunchItemType.BlockInstance ||
									 windowMessage.LaunchItemType == LaunchItemType.Method;

				// The window must be created on the UI thread, and Invoke blocks until it exists,
				// so deviceScreenSubWindow is set before the task below reads it.
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => deviceScreenSubWindow = CreateDeviceScreenSubWindow(itemToMaximize, deviceScreenSubWindowVm.ContentTitle, deviceScreenSubWindowVm.ContentToolText)));

				// The content is loaded off the UI thread and not awaited, so failures inside it
				// do not reach the catch below.
				Task.Run(() => OpenDeviceScreenSubView(deviceScreenSubWindow, deviceScreenSubWindowVm, windowMessage)).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Velledex.DeviceScreens.ErrorHandler.HandleError("DeviceScreen", "ShowDeviceScreenSubWindow", DeviceScreenResource.ErrorOnOpenningNewWindow, ex);
			}
		}

		/// <summary>
		///     Open the device screen sub window
		/// </summary>
		/// <param name="deviceScreenSubWindow">DeviceScreenSubWindow to be opened</param>
		/// <param name="deviceScreenSubWindowViewModel">the view model for the sub window content</param>
		/// <param name="windowMessage">manager info for sub window</param>
		/// <returns>the task that opens the sub window</returns>
		private async Task OpenDeviceScreenSubView(DeviceScreenWindow deviceScreenSubWindow, IDeviceScreenSubWindowViewModel deviceScreenSubWindowViewModel, SubWindowMessage windowMessage)
		{
			// if need to be maximized
			var itemToMaximize = windowMessage.LaunchItemType == LaunchItemType.UidScreen ||
							     windowMessage.LaunchItemType == LaunchItemType.DeviceScreen ||
							     windowMessage.LaunchItemType == LaunchItemType.BlockInstance;

			// Unlike the window, Method items are not maximized here, as the type list above
			// leaves Method out.
			await LaunchUid(deviceScreenSubWindow, deviceScreenSubWindowViewModel, true, itemToMaximize).ConfigureAwait(false);
		}

		/// <summary>
		///     Handler for TrySubWindowCloseMessage
		/// </summary>
		/// <param name="message">the message from the sub window</param>
		private void HandleTryCloseSubWindow(object message)
		{
			if (message == null)
				throw new ArgumentNullException(nameof(message));

			// Only TrySubWindowCloseMessage is accepted; any other type throws before the try
			// block, so the error handler never sees it.
			if (!(message is TrySubWindowCloseMessage))
				throw new InvalidDataException("message is not TrySubWindowCloseMessage");

			var subWindow = message as TrySubWindowCloseMessage;

			try
			{
				// A message without content does nothing; the close result goes back through
				// AsyncResult.
				subWindow.Content?.TryClose(subWindow.AsyncResult);
			}
			catch (Exception ex)
			{
				Velledex.DeviceScreens.ErrorHandler.HandleError("DeviceScreen", "HandleTryCloseSubWindow", DeviceScreenResource.ErrorOnRemoveSubwindow, ex);
			}
		}


		#region Helper(s)

		/// <summary>
		/// Used to clear properties in the "MasterView".
		/// </summary>
		/// <param name="obj">Not used.</param>
		private void CleanupParameters(object obj = null)
		{
			// BeginInvoke queues the clearing instead of running it now, so it also works when
			// called from inside a dispatcher callback.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(ClearParameters));
		}

		#endregion Helper(s)

		/// <summary>
		///     Close all sub window
		/// </summary>
		private void CloseAllOpenSubWindows()
		{
			// In full windows mode the other screen closes every sub window, and the local list is
			// not walked.
			if (_deviceScreenMode == DeviceScreenMode.FullWindowsMode && _deviceScreenFullCallBack != null)
			{
				_deviceScreenFullCallBack.CloseAllSubWindows();
				return;
			}

			// An empty list skips the loop entirely, so First() is never called on an empty copy.
			var allClosed = SubWindowsList.Count < 1;
			var previousCount = SubWindowsList.Count;
			// Work on a copy, because closing a window removes it from SubWindowsList and would
			// change the list being walked.
			var windows = SubWindowsList.ToList();

			// Each pass closes the first window left; if the count does not drop, a window refused
			// to close and the loop stops rather than spinning on it forever.
			while (!allClosed)
			{
				windows.First().Close();
				windows = SubWindowsList.ToList();

				// stop when nothing is left or a window refused to close
				allClosed = windows.Count < 1 || previousCount == SubWindowsList.Count;
				previousCount = SubWindowsList.Count;
			}
		}

		#region Interface: IUipErrorCallback


		/// <summary>
		///     Show the unsolicited UID action view of an action.
		/// </summary>
		/// <param name="message">the message contains the actionID .</param>
		private void ShowUnsolicitedUidActionScreenContent(object message)
		{
			if (message == null)
				throw new ArgumentNullException(nameof(message));

			if (!(message is ActionId))
				throw new InvalidDataException("message is not ActionId");

			ActionId actionId = message as ActionId;

			try
			{
				// An action id with no entry, or with a null view model, is ignored without error.
				if (_pendingActions.TryGetValue(actionId, out var unsolicitedUidActionScreenContentContentViewModel))
				{
					if (unsolicitedUidActionScreenContentContentViewModel != null)
					{
						Application.Current.Dispatcher.Invoke(() => { ShowUnsolicitedActionViewScreen(unsolicitedUidActionScreenContentContentViewModel); });
					}
				}
			}
			catch (Exception ex)
			{
				Velledex.DeviceScreens.ErrorHandler.HandleError("DeviceScreen", "Show Unsolicited UI Action View", "Unsolicited UI Action Error", ex);
			}
		}

		/// <summary>
		///     Hide the unsolicited UID action view of an action.
		/// </summary>
		/// <param name="message">the message contains the actionID .</param>
		private void DismissUnsolicitedUidActionScreenContent(object message)
		{
			if (message == null)
				throw new ArgumentNullException(nameof(message));

			if (!(message is ActionId))
				throw new InvalidDataException("message is not ActionId");

			ActionId actionId = message as ActionId;

			try
			{
				// As with showing, a missing or null entry leaves the screen as it is.
				if (_pendingActions.TryGetValue(actionId, out var unsolicitedUidActionScreenContentContentViewModel))
				{
					if (unsolicitedUidActionScreenContentContentViewModel != null)
					{
						Application.Current.Dispatcher.Invoke(() => { HideUnsolicitedActionViewScreen(unsolicitedUidActionScreenContentContentViewModel); });
					}
				}
			}
			catch (Exception ex)
			{
				Velledex.DeviceScreens.ErrorHandler.HandleError("DeviceScreen", "Hide Unsolicited UI Action View", "Unsolicited UI Action Error", ex);
			}
		}
		#endregion Interface: IUipErrorCallback

		#region Interface: IDeviceScreenCallback

		/// <summary>
		///     Handle the subwindow close signal from the sub window
		/// </summary>
		/// <param name="message"></param>
		private void CloseSubWindow(object message)
		{
			if (message == null)
				throw new ArgumentNullException(nameof(message));

			if (!(message is string))
				throw new InvalidDataException("message is not string");

			// Every content gets the same string; each one decides whether the close applies to
			// it.
			_subWindows.ForEach(content => content.Close(message as string));
		}

		/// <summary>
		///		Send a message to close all the sub widnows
		/// </summary>
		private void CloseAllSubWindow(object obj = null)
		{
			_subWindows.ForEach(content => content.Close());
		}

		private void PauseAllUidContentViewModels(object obj = null)
		{
			// Only UID screen content is paused; the ToList copy keeps the set fixed while
			// StopRunning runs.
			_subWindows.OfType<IUidScreenContentViewModel>().ToList().ForEach(i => i.StopRunning());
		}

		private void ResumeAllUidContentViewModels(object obj = null)
		{
			// Only UID screen content resumes; other sub window content is left alone.
			_subWindows.OfType<IUidScreenContentViewModel>().ToList().ForEach(i => i.ResumeRunning());
		}

		private void CloseAllUidContentViewModels(object obj = null)
		{
			// Cleanup is called on UID content only, and the contents stay in _subWindows.
			_subWindows.OfType<IUidScreenContentViewModel>().ToList().ForEach(i => i.Cleanup());
		}

		#endregion Interface: IDeviceScreenCallback
	}
}

/*
 * Shows pop-up windows for a device screen and finishes actions that were run in their own method
 * windows. PopUpMessageToUser is the entry point for pop-up messages: it picks a dialog by the
 * message's runtime type, shows it through the WPF dispatcher, and writes the user's choice back
 * onto the same message object for the caller to read. OnUidActionCompleted closes a method
 * window, reports the outcome to the parent and to any waiting AsyncResult, then releases the
 * window's view model. ShowUip starts a UIP launch on a thread-pool task.
 */
using Velledex.CCS.Common.Actions;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Interfaces;

using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceModel.Core;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;

using Velledex.DeviceUI.UidRenderer.Interfaces;

using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using Velledex.DeviceScreens.View;
using Velledex.DeviceUI.Actions.Bootstrapping;


using System.Windows.Controls;

namespace Velledex.DeviceScreens
{
    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
	{
		private void OnUidActionCompleted(ActionStateEnum actionStateEnum, object windowRef)
		{
			try
			{
				// WPF windows must be touched from an STA thread, so a call from any other thread
				// posts this same method to the application dispatcher at Render priority and
				// returns at once; the real work runs on the second, STA pass.
				if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
				{
					Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)delegate
					{
						OnUidActionCompleted(actionStateEnum, windowRef);
					});
					return;
				}
				// windowRef is the method window whose action finished, and its DataContext is
				// expected to be the discreet UID action view model that holds the AsyncResult.
				DeviceScreenMethodView deviceScreenMethodView = windowRef as DeviceScreenMethodView;
				AsyncResult<Status> asyncResult = ((DiscreetUidActionScreenContentViewModel)deviceScreenMethodView.DataContext).AsyncResultObject;
				// The status carries only success or failure: true exactly when the action state
				// is Completed. Every other state, cancellation included, gives false and
				// DeviceScreenStatus.Error.
				Status result = new Status(null, StatusType.Default, actionStateEnum == ActionStateEnum.Completed);
				DeviceScreenStatus deviceScreenStatus = actionStateEnum == ActionStateEnum.Completed ? DeviceScreenStatus.Completed : DeviceScreenStatus.Error;
				deviceScreenMethodView.Close();
				// The parent is told the outcome before the AsyncResult is completed, so its
				// status is already updated when a waiter resumes.
				UpdateParentStatus(deviceScreenMethodView.DataContext as IUidActionContentViewModel, deviceScreenStatus, result);
				if (asyncResult != null)
				{
					asyncResult.SetAsCompleted(result, null, false);
				}
				// The view model is disposed and detached last, because every step above still
				// reads from it.
				IDisposable disposable = deviceScreenMethodView.DataContext as IDisposable;
				disposable?.Dispose();
				deviceScreenMethodView.DataContext = null;
			}
			catch (Exception ex)
			{
				// Failures here are only logged; they are not thrown back to the dispatcher.
				ErrorHandler.HandleError("DeviceScreen", "OnUidActionCompleted", "Method Complete Error", ex, ErrorDisposition.Log, null, ErrorDisplayType.Popup);
			}
		}

		/// <summary>
		/// data must be a PopUpMessage or any subclass; anything else throws. The chosen handler
		/// stores the user's answer in Result, and sometimes in CanShowAgain, on this object, so
		/// the caller reads the outcome from the message after the call returns.
		/// </summary>
		private void PopUpMessageToUser(object data)
		{
			PopUpMessage popUpMessage = data as PopUpMessage;
			if (popUpMessage == null)
			{
				throw new InvalidDataException("data is not of type PopUpMessage!");
			}
			// In edit mode with a full-screen callback, every message type goes to the callback's
			// message box, and the type-specific windows below are skipped.
			if (_deviceScreenMode == DeviceScreenMode.Edit && _deviceScreenFullCallBack != null)
			{
				IDeviceScreenPopUpResult popUpResult = _deviceScreenFullCallBack.ShowMessageBox(popUpMessage);
				popUpMessage.Result = popUpResult.InteractionResult;
				popUpMessage.CanShowAgain = !popUpResult.DontShowWarningDialog;
				return;
			}
			// The type checks run in order and the first match wins. A message of no listed type
			// falls through to the generic error window.
			if (popUpMessage is SaveConfirmationPopUpMessage)
			{
				ShowSaveConfirmationPopUpWindow(popUpMessage);
				return;
			}
			if (popUpMessage is ElectronicSignaturePopUpMessage)
			{
				ShowESignaturePopUpWindow(popUpMessage);
				return;
			}
			if (popUpMessage is SaveResultPopUpMessage)
			{
				ShowSaveResultPopUpWindow(popUpMessage);
				return;
			}
			if (popUpMessage is PromptMessage)
			{
				ShowMessageToUser(popUpMessage as PromptMessage);
				return;
			}
			ShowErrorMessagePopUpWindow(popUpMessage);
		}

		/// <summary>
		/// Nothing from the error window is copied back to the message, so its Result stays as it
		/// was.
		/// </summary>
		private void ShowErrorMessagePopUpWindow(PopUpMessage popUpMessage)
		{
			ShowErrorMessageWindow(popUpMessage.MessageContent, popUpMessage.MessageTitle, popUpMessage.Button, popUpMessage.Severity, popUpMessage.MessageDetails, popUpMessage.DeviceScreenViewModel, false);
		}

		private void ShowSaveResultPopUpWindow(PopUpMessage popUpMessage)
		{
			try
			{
				SaveResultPopUpMessage saveResultPopUpMessage = popUpMessage as SaveResultPopUpMessage;
				// Each pop-up puts the current main view model's window label in its title bar, or
				// an empty string when there is none.
				string text = ((CurrentMainViewModel != null) ? CurrentMainViewModel.WindowLabel : string.Empty);
				SaveResultPopUpWindowViewModel saveResultPopUpWindowViewModel = new SaveResultPopUpWindowViewModel(text, saveResultPopUpMessage.MessageTitle, saveResultPopUpMessage.MessageContent, popUpMessage.Severity, saveResultPopUpMessage.Button, saveResultPopUpMessage.ExitEditModeResults, Logger);
				// Invoke is synchronous, so the result is read below only after the dispatcher has
				// run the display call.
				Application.Current.Dispatcher.Invoke((Action)delegate
				{
					DisplayModalWindowWithOutItsOwner(new ErrorsPopUpWindowsView(saveResultPopUpWindowViewModel));
				});
				saveResultPopUpMessage.Result = saveResultPopUpWindowViewModel.InteractionResult;
			}
			catch (Exception ex)
			{
				// Errors are logged and shown in a pop-up, and the message's Result is left unset.
				ErrorHandler.HandleError("DeviceScreenHandler", "PopUpMessageToUser", DeviceScreenResource.ErrorOnPopUpMessage, ex, ErrorDisposition.LogAndPopUp, null, ErrorDisplayType.Popup);
			}
		}

		private void ShowMessageToUser(PromptMessage promptMessage)
		{
			// The answer is copied onto the prompt: the interaction result, and CanShowAgain as
			// the negation of the don't-show-again choice.
			IDeviceScreenPopUpResult deviceScreenPopUpResult = ShowMessageBox(promptMessage.MessageContent, promptMessage.MessageTitle, promptMessage.Button, promptMessage.Severity, promptMessage.MessageDetails, promptMessage.DeviceScreenViewModel, false);
			promptMessage.Result = deviceScreenPopUpResult.InteractionResult;
			promptMessage.CanShowAgain = !deviceScreenPopUpResult.DontShowWarningDialog;
		}

		private void ShowESignaturePopUpWindow(PopUpMessage popUpMessage)
		{
			// The e-signature dialog is parented to the window found for the message's view model,
			// and the dialog's result becomes the message's Result.
			Window parentWindow = GetParentWindow(popUpMessage.DeviceScreenViewModel);
			UserInteractionResult result = ElectronicSignatureService.ShowESignatureDialog(popUpMessage, parentWindow);
			popUpMessage.Result = result;
		}

		private void ShowSaveConfirmationPopUpWindow(PopUpMessage popUpMessage)
		{
			SaveConfirmationPopUpMessage saveConfirmationPopUpMessage = popUpMessage as SaveConfirmationPopUpMessage;
			// The list of service reasons goes into the window so the user can pick one. The
			// chosen reason, the interaction result and the inverted don't-show-again flag are
			// then copied onto the message.
			ISaveCancelDeviceScreenPopUpResult saveCancelDeviceScreenPopUpResult = ShowSaveConfirmationWindow(popUpMessage.MessageContent, popUpMessage.MessageTitle, popUpMessage.Button, popUpMessage.Severity, popUpMessage.MessageDetails, popUpMessage.DeviceScreenViewModel, false, saveConfirmationPopUpMessage.ServiceReasonList);
			saveConfirmationPopUpMessage.SelectedServiceReason = saveCancelDeviceScreenPopUpResult.SelectedServiceReason;
			saveConfirmationPopUpMessage.Result = saveCancelDeviceScreenPopUpResult.InteractionResult;
			saveConfirmationPopUpMessage.CanShowAgain = !saveCancelDeviceScreenPopUpResult.DontShowWarningDialog;
		}

		/// <summary>
		/// The returned view model is the result object: it implements IDeviceScreenPopUpResult and
		/// holds the user's choice once the dispatcher call returns. On any exception the error is
		/// reported and null is returned.
		/// </summary>
		private IDeviceScreenPopUpResult ShowErrorMessageWindow(string message, string title, PopUpMessageButton popUpMessageButton, PopoUpMessageSeverity popoUpMessageSeverity, string details, IContent deviceScreenViewModel = null, bool canShowAgain = false)
		{
			try
			{
				string windowLabel = ((CurrentMainViewModel != null) ? CurrentMainViewModel.WindowLabel : string.Empty);
				DeviceScreenPopUpWindowViewModel deviceScreenPopUpWindowViewModel = new DeviceScreenPopUpWindowViewModel(windowLabel, title, message, popoUpMessageSeverity, popUpMessageButton, details, canShowAgain);
				Application.Current.Dispatcher.Invoke((Action)delegate
				{
					DisplayModalWindowWithOutItsOwner(new WindowMessageBoxView(deviceScreenPopUpWindowViewModel));
				});
				return deviceScreenPopUpWindowViewModel;
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleError("DeviceScreenHandler", "PopUpMessageToUser", DeviceScreenResource.ErrorOnPopUpMessage, ex, ErrorDisposition.LogAndPopUp, null, ErrorDisplayType.Popup);
				return null;
			}
		}

		/// <summary>
		/// Builds the same view model and window as ShowErrorMessageWindow, and also returns null
		/// after reporting an error.
		/// </summary>
		private IDeviceScreenPopUpResult ShowMessageBox(string message, string title, PopUpMessageButton popUpMessageButton, PopoUpMessageSeverity popoUpMessageSeverity, string details, IContent deviceScreenViewModel = null, bool canShowAgain = false)
		{
			try
			{
				string windowLabel = ((CurrentMainViewModel != null) ? CurrentMainViewModel.WindowLabel : string.Empty);
				DeviceScreenPopUpWindowViewModel deviceScreenPopUpWindowViewModel = new DeviceScreenPopUpWindowViewModel(windowLabel, title, message, popoUpMessageSeverity, popUpMessageButton, details, canShowAgain);
				Application.Current.Dispatcher.Invoke((Action)delegate
				{
					DisplayModalWindowWithOutItsOwner(new WindowMessageBoxView(deviceScreenPopUpWindowViewModel));
				});
				return deviceScreenPopUpWindowViewModel;
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleError("DeviceScreenHandler", "PopUpMessageToUser", DeviceScreenResource.ErrorOnPopUpMessage, ex, ErrorDisposition.LogAndPopUp, null, ErrorDisplayType.Popup);
				return null;
			}
		}

		/// <summary>
		/// Returns the confirmation view model as an ISaveCancelDeviceScreenPopUpResult, which adds
		/// the selected service reason to the usual result. It returns null on failure.
		/// </summary>
		private ISaveCancelDeviceScreenPopUpResult ShowSaveConfirmationWindow(string message, string title, PopUpMessageButton popUpMessageButton, PopoUpMessageSeverity popoUpMessageSeverity, string details, IContent deviceScreenViewModel, bool canShowAgain, List<string> serviceReasonList)
		{
			try
			{
				string windowLabel = ((CurrentMainViewModel != null) ? CurrentMainViewModel.WindowLabel : string.Empty);
				SaveConfirmationPopUpWindowViewModel saveConfirmationPopUpWindowViewModel = new SaveConfirmationPopUpWindowViewModel(windowLabel, title, message, popoUpMessageSeverity, popUpMessageButton, details, canShowAgain, serviceReasonList);
				Application.Current.Dispatcher.Invoke((Action)delegate
				{
					DisplayModalWindowWithOutItsOwner(new SaveConfirmationPopUpWindows(saveConfirmationPopUpWindowViewModel));
				});
				return saveConfirmationPopUpWindowViewModel;
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleError("DeviceScreenHandler", "PopUpMessageToUser", DeviceScreenResource.ErrorOnPopUpMessage, ex, ErrorDisposition.LogAndPopUp, null, ErrorDisplayType.Popup);
				return null;
			}
		}

		/// <summary>
		/// Throws for a null message before any work starts.
		/// </summary>
		private void ShowUip(LaunchUipMessage uipMessage)
		{
			if (uipMessage == null)
			{
				throw new ArgumentNullException("windowMessage");
			}
			try
			{
				// The launch runs on the thread pool and its task is not awaited, so this method
				// returns before the UIP is shown. An exception thrown inside LaunchUipAsync is
				// stored on that task and never reaches this catch, which only sees failures to
				// start the task.
				Task.Run(() => LaunchUipAsync(uipMessage));
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleError("DeviceScreen", "OpenDeviceSubWindow", DeviceScreenResource.ErrorOnOpenningNewWindow, ex, ErrorDisposition.Log, null, ErrorDisplayType.Popup);
			}
		}
	}
}

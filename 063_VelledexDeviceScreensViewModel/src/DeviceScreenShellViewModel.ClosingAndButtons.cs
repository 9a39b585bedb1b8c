using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace Velledex.DeviceScreens.ViewModel
{
    public partial class DeviceScreenShellViewModel : DeviceScreenBaseViewModel, IDeviceScreenShellViewModel, IMessengerMember, IDeviceScreenMainWindowCallback, IDisposable
    {
        #region Methods

        /// <summary>
        /// Method to handle the when window is closing, conditaion(s) are when device screen is in edit mode or editing is in progress
        /// will raise a message to ask user to save or discard the unapplied data before closing. 
        /// When device screen is get closed, Code will release the renderer resources of the device screen before closing the window.
        /// When device screen is still initializing, code will show a message and keep the window open.
        /// Otherwise code will just close the window.
        /// </summary>
        /// <param name="sender">Window object.</param>
        /// <param name="e">Cancel Event Object.</param>
        public async void OnWindowClosing(object sender, CancelEventArgs e)
        {
            DeviceScreenViewModel onlineviewmodel = this.OnlineDeviceScreenViewModel as DeviceScreenViewModel;
            DeviceScreenViewModel offlineviewmodel = this.OfflineDeviceScreenViewModel as DeviceScreenViewModel;

            // Closing is cancelled first because the handler awaits, and WPF reads Cancel only
            // until the first await returns; the window closes later through the CloseWindow
            // message instead.
            e.Cancel = true;
            Window parentWindow = (Window)sender;

            if (onlineviewmodel != null)
            {
                bool isEditCompleted = true;

                // Check is there any data modified
                if (onlineviewmodel.SaveCancelServices != null && onlineviewmodel.SaveCancelServices.IsEditInProgress)
                {
                    // The user is asked only while an edit is in progress; a false answer leaves
                    // the window open with renderer resources still held.
                    isEditCompleted = await onlineviewmodel.CanDeviceScreenClose();
                }

                if (isEditCompleted)
                {
                    // Renderer resources are released before the window is closed, and only when
                    // closing is allowed.
                    await onlineviewmodel.HandleUidRendererClose();

                    // Unhooking before the close message keeps the second Closing event from
                    // re-entering this handler and cancelling the close again.
                    parentWindow.Closing -= this.OnWindowClosing;

                    // Close current device screen Window 
                    await this.Messenger.Send(MessengerName.DeviceScreenShellWindow, MessageType.CloseMainWindow);
                }

                // When an online view exists, the offline view and the initializing check are
                // never reached.
                return;
            }

            // Same sequence as the online branch, used only when no online view exists.
            if (offlineviewmodel != null)
            {
                bool isEditCompleted = true;

                // Check is there any data modified
                if (offlineviewmodel.SaveCancelServices != null && offlineviewmodel.SaveCancelServices.IsEditInProgress)
                {
                    isEditCompleted = await offlineviewmodel.CanDeviceScreenClose();
                }

                if (isEditCompleted)
                {
                    await offlineviewmodel.HandleUidRendererClose();

                    parentWindow.Closing -= this.OnWindowClosing;

                    // Close current device screen Window 
                    await this.Messenger.Send(MessengerName.DeviceScreenShellWindow, MessageType.CloseMainWindow);
                }

                return;
            }

            // With neither view present, a screen still initializing refuses to close; Cancel
            // stays true and the handler stays attached, so a later close attempt checks again.
            if (this.IsInitializingView)
            {
                var criticalerrormessage = new PopUpMessage()
                {
                    Button = PopUpMessageButton.OK,
                    MessageContent = DeviceScreenResource.DeviceScreenCannotBeClosed,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    Severity = PopoUpMessageSeverity.Critical,
                };

                await this.Messenger.Send(MessengerName.DeviceScreenShellWindow,
                MessageType.PopUpMessage, criticalerrormessage);

                return;
            }

            parentWindow.Closing -= this.OnWindowClosing;

            // Raise message to close device screen window
            await this.Messenger.Send(MessengerName.DeviceScreenShellWindow, MessageType.CloseMainWindow);
        }

        /// <summary>
        /// Distribute the right-side node's/parameter's value to left side.
        /// </summary>
        public async Task CopyAllToLeft()
        {
            await this.DeviceScreenViewModel.CopyAllToLeftAsync();
        }

        /// <summary>
        /// Distribute the left-side node's/parameter's value to right side.
        /// </summary>
        public async Task CopyAllToRight()
        {
            await this.DeviceScreenViewModel.CopyAllToRightAsync();
        }

        /// <summary>
        /// Save the right side changes to device.
        /// </summary>
        public async Task Save()
        {
            // The renderers are prepared before saving so Save works on the prepared values.
            (this.DeviceScreenViewModel as ISaveCancelCallback)?.PreprocessUidRenderers();
            // Save is not awaited, so this task can complete before the device write finishes.
            this.DeviceScreenViewModel.Save();
        }

        #endregion
    }
}

namespace Velledex.DeviceScreens.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.ViewModels;
    using Velledex.DeviceScreens.ViewModel.Toolbar;

    /// <summary>
    /// Shell for screen (contains toolbar & contentview)
    /// </summary>
    public partial class DeviceScreenShellViewModel : DeviceScreenBaseViewModel, IDeviceScreenShellViewModel, IMessengerMember, IDeviceScreenMainWindowCallback, IDisposable
    {
        #region private functions

        /// <summary> Releases unmanaged resources and optionally releases managed resources. </summary>
        /// <param name="disposing"> <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only un-managed resources. </param>
        protected override void Dispose(bool disposing)
        {
            // Guards against a second run; a repeat call returns before touching any member or the
            // base class.
            if (this.disposed)
            {
                return;
            }

            // Managed members are released only when called with disposing true; a false call goes
            // straight to setting the flag and the base call.
            if (disposing)
            {
                if (this.ErrorsList != null)
                {
                    this.ErrorsList.Clear();
                }

                // The list is emptied before the reference is dropped, so anything still holding
                // it sees no stale errors.
                this.ErrorsList = null;

                if (this.errors != null)
                {
                    this.errors.Clear();
                }

                this.errors = null;

                // Only the toolbar view model type is disposed here; any other kind of object in
                // this field is left as is.
                if (this.deviceScreenToolBarViewModel != null && this.deviceScreenToolBarViewModel is DeviceScreenToolBarViewModel)
                {
                    ((DeviceScreenToolBarViewModel)this.deviceScreenToolBarViewModel).Dispose();
                }

                // Edit mode takes its own path: the error handler is disposed and resource release
                // is queued as background work.
                if (this.HostingMode == DeviceScreenMode.Edit)
                {
                    if (this.ErrorHandler != null)
                    {
                        this.ErrorHandler.Dispose();
                    }

                    // clean up common resources
                    base.QueueWork(
                        null,
                        this.QueueWorkCallback,
                        completedArgs => { });
                    // The edit mode path then continues below, so the messenger is unregistered,
                    // the flag is set and base.Dispose is called.
                }

                // Unregistering stops the messenger from delivering further messages to this
                // instance.
                if (this.Messenger != null)
                {
                    this.Messenger.Unregister(this);
                }
            }

            // The flag is set before the base call, so a call back into this method from the base
            // returns at once.
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary> Closes the view mode. </summary>
        /// <param name="args"> Event information to send to registered event handlers arguments. </param>
        private void CloseViewModel(object args)
        {
            // The close runs on a thread pool thread and is not awaited, so this method returns
            // before the screen is closed.
            Task.Run(async () => await this.WaitAndCloseViewModel());
        }

        /// <summary> Asynchronous wait and close view model. </summary>
        /// <returns> A Task. </returns>
        private async Task WaitAndCloseViewModel()
        {
            await this.Messenger.Send(MessengerName.DeviceScreenShellWindow, MessageType.CloseMainWindow).ConfigureAwait(false);
        }

        /// <summary>
        /// Callback, called when the queue work A.
        /// </summary>
        /// <param name="args"> The arguments. </param>
        private void QueueWorkCallbackA(object args)
        {
            // This is fire and forget: an exception from the close is not observed by the caller.
            Task.Run(async () => await this.WaitAndRecusiveCloseViewModel());
        }

        /// <summary> WaitAndRecusiveCloseViewModel.  </summary>
        /// <returns> A Task. </returns>
        private async Task WaitAndRecusiveCloseViewModel()
        {
            await this.WaitAndCloseViewModel().ConfigureAwait(false);
        }

        /// <summary>
        /// Callback, called when the queue work B.
        /// </summary>
        /// <param name="args"> The arguments. </param>
        private void QueueWorkCallbackB(object args)
        {
            // This is fire and forget as well; the caller never waits for the work to finish.
            Task.Run(async () => await this.WaitAndRecusiveCloseViewModel());
        }

        /// <summary> Key unpressed. </summary>
        /// <param name="key"> Specifies the key that was released. </param>
        private void KeyUnpressed(Key? key)
        {
            Console.WriteLine($"KeyUnpressed({key})");
            // Only left and right Shift and Ctrl are tracked; a null or any other key leaves every
            // flag unchanged.
            if (key == Key.LeftShift)
            {
                this.LeftShiftPressed = false;
            }
            else if (key == Key.LeftCtrl)
            {
                this.LeftCtrlPressed = false;
            }
            else if (key == Key.RightShift)
            {
                this.RightShiftPressed = false;
            }
            else if (key == Key.RightCtrl)
            {
                this.RightCtrlPressed = false;
            }
        }

        /// <summary> Key pressed. </summary>
        /// <param name="key"> Specifies the key that was pressed. </param>
        private void KeyPressed(Key? key)
        {
            Console.WriteLine($"KeyPressed({key})");
            if (key == Key.LeftShift)
            {
                this.LeftShiftPressed = true;
            }
            else if (key == Key.LeftCtrl)
            {
                this.LeftCtrlPressed = true;
            }
            else if (key == Key.RightShift)
            {
                this.RightShiftPressed = true;
            }
            else if (key == Key.RightCtrl)
            {
                this.RightCtrlPressed = true;
            }
        }

        /// <summary> Device error added. </summary>
        /// <param name="args"> Event information to send to registered event handlers arguments. </param>
        private void DeviceErrorAdded(DeviceScreenError args)
        {
            // At most three errors are kept; once the list holds three, new ones are dropped
            // rather than replacing older ones.
            if (this.ErrorsList.Count < 3)
            {
                this.ErrorsList.AddItem(args);
            }
        }

        /// <summary> Device error removed. </summary>
        /// <param name="args"> Event information to send to registered event handlers arguments. </param>
        private void DeviceErrorRemoved(DeviceScreenError args)
        {
            this.ErrorsList.RemoveItem(args);
        }

        /// <summary>
        /// Queue work callback.
        /// </summary>
        /// <param name="args"> The arguments. </param>
        private void QueueWorkCallback(DoWorkEventArgs args)
        {
            // Runs as queued background work started from Dispose in edit mode, not on the calling
            // thread.
            this.ReleaseMemory();
        }

        #endregion
    }
}

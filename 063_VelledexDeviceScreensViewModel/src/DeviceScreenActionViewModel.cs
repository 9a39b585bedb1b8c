/*
 * Wraps one device screen action so it can be bound to a button. The constructor copies the
 * action's label, enabled flag and key, and builds a command whose clicks go to the action's
 * ExecuteAction. The label and enabled flag are read again only when UpdateAction is called,
 * because nothing here watches the action for changes. Exceptions from reading or running the
 * action go to the shared error handler, which shows them as a popup instead of throwing them.
 */
namespace Velledex.DeviceScreens.ViewModel
{
    using System;

    using Common;
    using Common.Interfaces;
    using Common.ViewModels;
    using CCS.Common.Logging.Interfaces;

    using Interfaces;

    public class DeviceScreenActionViewModel : DeviceScreenBaseViewModel, IDeviceScreenActionViewModel
    {

        #region Fields

        /// <summary>
        /// The wrapped action, which is never null after construction. It is read again on every
        /// UpdateAction call and every command execution.
        /// </summary>
        private readonly IDeviceScreenAction deviceScreenAction;
        private bool enableButton;
        private string buttonLabel;
        private DeviceScreenActionKey actionKey;
        private DelegateCommand buttonCommand;

        #endregion

        #region Properties

        public DeviceScreenActionKey ActionKey
        {
            get { return actionKey; }
            private set { actionKey = value; }
        }

        public string ButtonLabel
        {
            get { return buttonLabel; }
            set
            {
                // An equal value returns early, so no PropertyChanged is raised. Setting the same
                // label twice raises at most one notification.
                if (buttonLabel == value)
                    return;
                buttonLabel = value;
                OnPropertyChanged("ButtonLabel");
            }
        }
        public bool EnableButton
        {
            get { return enableButton; }
            set { 
                if (enableButton == value)
                    return;
                enableButton = value;
                OnPropertyChanged("EnableButton");
            }
        }

        public DelegateCommand ButtonCommand
        {
            get
            {
                return buttonCommand;
            }
            private set
            {
                buttonCommand = value;
            }
        }

        #endregion

        #region Construction

        public DeviceScreenActionViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceScreenAction deviceScreenAction)
            : base(logger, errorHandler)
        {
            if (deviceScreenAction == null)
            {
                throw new ArgumentNullException("deviceScreenAction");
            }
            this.deviceScreenAction = deviceScreenAction;
            // These fields are assigned directly instead of through the setters, so no
            // PropertyChanged fires during construction.
            enableButton = this.deviceScreenAction.Enable;
            buttonLabel = this.deviceScreenAction.Label;
            ActionKey = this.deviceScreenAction.ActionKey;

            // The can-execute delegate ignores its argument, and CanExecute always returns true,
            // so the command itself never blocks a click.
            this.ButtonCommand = new DelegateCommand(
                commandArg =>
                {
                    this.Execute(commandArg);
                },
                commandArg => this.CanExecute());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pulls the current label and enabled state from the action. Call it after the action's
        /// state changes.
        /// </summary>
        public void UpdateAction()
        {
            try
            {
                this.ButtonLabel = this.deviceScreenAction.Label;
                this.EnableButton = this.deviceScreenAction.Enable;
            }
            catch (Exception ex)
            {
                // If reading Enable throws, the label may already have been updated, so the two
                // values can be left out of step.
                ErrorHandler.HandleError("DeviceScreenActionViewModel",
                "UpdateAction", "Failed to update action content", ex,
                ErrorDisposition.NOTIFY_USER_ONLY, null, ErrorDisplayType.Popup);
            }
        }

        #endregion

        #region Private Methods

        private bool CanExecute()
        {
            return true;
        }

        /// <summary>
        ///     Executes the device screen action
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        private void Execute(object parameter)
        {
            try
            {
                // Exceptions from the action are caught below and shown as a popup, so a failing
                // action never escapes the command.
                deviceScreenAction.ExecuteAction();
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("DeviceScreenActionViewModel",
                    "Execute", "Failed to execute action", ex,
                    ErrorDisposition.NOTIFY_USER_ONLY, null, ErrorDisplayType.Popup);
            }
        }

        #endregion
    }
}

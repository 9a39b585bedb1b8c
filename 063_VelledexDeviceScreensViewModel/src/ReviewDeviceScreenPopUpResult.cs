/*
 * Holds the bindable state of a message pop up: the message text, a severity icon, an optional
 * details box and an optional "show message" checkbox. The constructor maps the requested button
 * set onto the base class's three command slots (Ok, Cancel and Help) and gives each used slot a
 * label and a UserInteractionResult. Buttons fill the slots from the Help end: the last button
 * always goes in Help, the one before it in Cancel, and only a three-button set uses Ok. The
 * constructor also maps the severity onto MessageSeverity and HasSeverityIcon.
 */
namespace Velledex.DeviceScreens.ViewModel
{
    using System;

    using Common;
    using Common.LanguageResource;

    using Velledex.DeviceScreens.Interfaces;

    public class DeviceScreenPopUpWindowViewModel : PopUpWindowViewModel, IDeviceScreenPopUpResult
    {
        #region Fields

        private string popUpMessage;
        private string exceptionMessage;
        private PopoUpMessageSeverity messageSeverity;
        private string messageDetailsLabel;
        private bool enableExceptionBox;
        private bool hasSeverityIcon;
        /// <summary>
        /// Starts false. The constructor assigns this field directly, so that assignment raises no
        /// PropertyChanged.
        /// </summary>
        private bool dontShowWarningDialog;
        private bool showMessageCheckbox;
        /// <summary>
        /// Stays null unless the constructor is asked to show the checkbox.
        /// </summary>
        private string showMessageLabel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the message shown in the pop up window.
        /// </summary>
        public string PopUpMessage
        {
            get
            {
                return popUpMessage;
            }
            set
            {
                // Unlike the action view model's setters, these setters have no equality check.
                // Every assignment raises PropertyChanged, even when the value is the same.
                popUpMessage = value;
                OnPropertyChanged("PopUpMessage");
            }
        }
        public PopoUpMessageSeverity MessageSeverity
        {
            get { return messageSeverity; }
            set
            {
                messageSeverity = value;
                OnPropertyChanged("MessageSeverity");
            }
        }

        public string ExceptionMessage
        {
            get { return exceptionMessage; }
            set
            {
                exceptionMessage = value;
                OnPropertyChanged("ExceptionMessage");
            }
        }

        public bool EnableExceptionBox
        {
            get { return enableExceptionBox; }
            set
            {
                enableExceptionBox = value;
                OnPropertyChanged("EnableExceptionBox");
            }
        }

        public string MessageDetailsLabel
        {
            get { return messageDetailsLabel; }
            set
            {
                messageDetailsLabel = value;
                OnPropertyChanged("MessageDetailsLabel");
            }
        }

        public bool HasSeverityIcon
        {
            get 
            { 
                return hasSeverityIcon; 
            }
            set
            {
                hasSeverityIcon = value;
                OnPropertyChanged("HasSeverityIcon");
            }
        }

        public bool DontShowWarningDialog
        {
            get { return dontShowWarningDialog; }
            set
            {
                dontShowWarningDialog = value;
                OnPropertyChanged("DontShowWarningDialog");
            }
        }

        public bool ShowMessageCheckbox
        {
            get { return showMessageCheckbox; }
            set
            {
                showMessageCheckbox = value;
                OnPropertyChanged("ShowMessageCheckbox");
            }
        }

        public string ShowMessageLabel
        {
            get { return showMessageLabel; }
            set 
            { 
                showMessageLabel = value ;
                OnPropertyChanged("ShowMessageLabel");
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// showMessageCheckbox defaults to false. A null or empty messageDetails hides the details
        /// box.
        /// </summary>
        public DeviceScreenPopUpWindowViewModel(
            string windowTitle,
            string messageTitle,
            string message,
            PopoUpMessageSeverity severity,
            PopUpMessageButton buttons,
            string messageDetails,
            bool showMessageCheckbox = false)
            : base(windowTitle, messageTitle)
        {
            // Buttons and severity are set up before the message fields. InitializeButtons is a
            // sealed override, so no further-derived class can replace it while this constructor
            // calls it.
            this.InitializeButtons(buttons);
            this.InitializeSeverity(severity);
            this.PopUpMessage = message;
            // The details label is always set from the resource, even when the details box ends up
            // disabled.
            this.MessageDetailsLabel = DeviceScreenResource.ErrorDetailsTitle;
            // For example, messageDetails "" gives EnableExceptionBox false and ExceptionMessage
            // string.Empty, while "timeout" gives true and "timeout".
            this.EnableExceptionBox = !string.IsNullOrEmpty(messageDetails);           
            this.ExceptionMessage = this.EnableExceptionBox ? messageDetails : string.Empty;
            // The next assignments write fields directly, so these three values raise no
            // PropertyChanged during construction.
            this.dontShowWarningDialog = false;
            this.showMessageCheckbox = showMessageCheckbox;
            if (this.showMessageCheckbox)
            {
                this.showMessageLabel = DeviceScreenResource.ShowMessageLabel;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Method to set initial buttons for for pop up
        /// </summary>
        /// <param name="button"></param>
        protected override sealed void InitializeButtons(PopUpMessageButton button)
        {
            // All three commands are created for every button set, and the Enabled flags decide
            // which ones are active. Any value not listed below assigns only these commands and
            // leaves every slot's enabled flag, label and result unassigned.
            this.ButtonOkCommand = new DelegateCommand(this.ExecuteButtonOk, this.CanExecuteButtonOk);
            this.ButtonCancelCommand = new DelegateCommand(this.ExecuteButtonCancel, this.CanExecuteButtonCancel);
            this.ButtonHelpCommand = new DelegateCommand(this.ExecuteButtonHelp, this.CanExecuteButtonHelp);
            switch(button)
            {
                // YesNo leaves the Ok slot unused, puts Yes in the Cancel slot and No in the Help
                // slot. The results follow the labels, not the slot names.
                case PopUpMessageButton.YesNo:
                    {
                        this.ButtonOkEnabled = false;
                        this.ButtonCancelEnabled = true;
                        this.ButtonCancelLabel = DeviceScreenResource.Yes;
                        this.ButtonCancelResult = UserInteractionResult.Yes;
                        this.ButtonHelpEnabled = true;
                        this.ButtonHelpLabel = DeviceScreenResource.No;
                        this.ButtonHelpResult = UserInteractionResult.No;
                        break;
                    }
                // OKCancel uses the same layout as YesNo: Ok goes in the Cancel slot and Cancel
                // goes in the Help slot.
                case PopUpMessageButton.OKCancel:
                    {
                        this.ButtonOkEnabled = false;
                        this.ButtonCancelEnabled = true;
                        this.ButtonCancelLabel = DeviceScreenResource.Ok;
                        this.ButtonCancelResult = UserInteractionResult.Ok;
                        this.ButtonHelpEnabled = true;
                        this.ButtonHelpLabel = DeviceScreenResource.Cancel;
                        this.ButtonHelpResult = UserInteractionResult.Cancel;
                        break;
                    }
                // OK enables only the Help slot, labelled Ok. The Cancel slot's label and result
                // are not assigned.
                case PopUpMessageButton.OK:
                    {
                        this.ButtonOkEnabled = false;
                        this.ButtonCancelEnabled = false;
                        this.ButtonHelpEnabled = true;
                        this.ButtonHelpLabel = DeviceScreenResource.Ok;
                        this.ButtonHelpResult = UserInteractionResult.Ok;
                        break;
                    }
                // YesNoCancel is the only case that enables the Ok slot. It carries Yes, the
                // Cancel slot carries No and the Help slot carries Cancel.
                case PopUpMessageButton.YesNoCancel:
                    {
                        this.ButtonOkEnabled = true;
                        this.ButtonOkLabel = DeviceScreenResource.Yes;
                        this.ButtonOkResult = UserInteractionResult.Yes;
                        this.ButtonCancelEnabled = true;
                        this.ButtonCancelLabel = DeviceScreenResource.No;
                        this.ButtonCancelResult = UserInteractionResult.No;
                        this.ButtonHelpEnabled = true;
                        this.ButtonHelpLabel = DeviceScreenResource.Cancel;
                        this.ButtonHelpResult = UserInteractionResult.Cancel;
                        break;
                    }
                default:
                    break;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Method to initialzie severity bindings on pop up window
        /// </summary>
        /// <param name="severity"></param>
        private void InitializeSeverity(PopoUpMessageSeverity severity)
        {
            // Resets the severity to None with no icon before the switch, so a value that no
            // branch takes keeps these defaults.
            this.MessageSeverity = PopoUpMessageSeverity.None;
            this.HasSeverityIcon = false;
            switch (severity)
            {
                // None is set explicitly, matching the reset above, and it is the only listed
                // severity without an icon.
                case PopoUpMessageSeverity.None:
                    {
                        this.MessageSeverity = PopoUpMessageSeverity.None;
                        this.HasSeverityIcon = false;
                        break;
                    }
                case PopoUpMessageSeverity.Warning:
                    {
                        this.MessageSeverity = PopoUpMessageSeverity.Warning;
                        this.HasSeverityIcon = true;
                        break;
                    }
                case PopoUpMessageSeverity.Error:
                    {
                        this.MessageSeverity = PopoUpMessageSeverity.Error;
                        this.HasSeverityIcon = true;
                        break;
                    }
                case PopoUpMessageSeverity.Critical:
                    {
                        this.MessageSeverity = PopoUpMessageSeverity.Critical;
                        this.HasSeverityIcon = true;
                        break;
                    }
                case PopoUpMessageSeverity.Info:
                    {
                        this.MessageSeverity = PopoUpMessageSeverity.Info;
                        this.HasSeverityIcon = true;
                        break;
                    }
                // Reached only by values outside the five cases above. A named member of the enum
                // that is not listed gets its own severity and an icon. An undefined number cast
                // to the enum fails IsDefined and keeps None with no icon.
                default:
                    {
                        if (Enum.IsDefined(typeof(PopoUpMessageSeverity), severity))
                        {
                            this.MessageSeverity = severity;
                            this.HasSeverityIcon = true;
                        }
                        break;
                    }
            }
        }


        #endregion
    }
}

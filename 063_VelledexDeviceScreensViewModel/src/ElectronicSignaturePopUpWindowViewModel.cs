/*
 * View model for an electronic-signature pop-up that shows a message and the signing user's name,
 * with an I Agree / Cancel / Help button set. The constructor passes the titles to the base class,
 * then sets up the button commands, then fills the bindable properties. Each property setter
 * raises a change notification so a bound view refreshes. The Help button does not close with a
 * result here; it runs a caller-supplied callback.
 */
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using System;

namespace Velledex.DeviceScreens.ViewModel
{
    public class ElectronicSignaturePopUpWindowViewModel : PopUpWindowViewModel
    {
        private PopoUpMessageSeverity messageSeverity;
        private bool hasSeverityIcon;
        private string eSignatureMessage;
        private string username;
        private Action showHelpCallback;

        public PopoUpMessageSeverity MessageSeverity
        {
            get
            {
                return messageSeverity;
            }

            set
            {
                messageSeverity = value;
                OnPropertyChanged("MessageSeverity");
            }
        }

        public bool HasSeverityIcon
        {
            get { return hasSeverityIcon; }
            set
            {
                hasSeverityIcon = value;
                OnPropertyChanged("HasSeverityIcon");
            }
        }

        public string ESignatureMessage
        {
            get { return eSignatureMessage; }
            set
            {
                eSignatureMessage = value;
                OnPropertyChanged("ESignatureMessage");
            }
        }

        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                OnPropertyChanged("Username");
            }
        }

        public Action ShowHelpCallback
        {
            get
            {
                return showHelpCallback;
            }

            set
            {
                showHelpCallback = value;
                OnPropertyChanged("ShowHelpCallback");
            }
        }

        /// <summary>
        /// The base constructor runs first, so the base button properties exist before
        /// InitializeButtons sets them; the setters below then notify any view already bound.
        /// </summary>
        public ElectronicSignaturePopUpWindowViewModel(string windowTitle, string messageTitle, string username, string eSignatureMessage, PopUpMessageButton buttons, Action showHelpCallback) : base(windowTitle, messageTitle)
        {
            InitializeButtons(buttons);
            ESignatureMessage = eSignatureMessage;
            Username = username;
            // This callback must be non-null if the Help button can run, because ExecuteButtonHelp
            // invokes it directly.
            this.ShowHelpCallback = showHelpCallback;
        }

        /// <summary>
        /// Sealed because the constructor calls it; a further subclass cannot override it and run
        /// before its own fields are set.
        /// </summary>
        protected sealed override void InitializeButtons(PopUpMessageButton button)
        {
            // The three commands are created for every button value, so the command properties are
            // never left unset, even for None or OK.
            ButtonOkCommand = new Common.DelegateCommand(ExecuteButtonOk, CanExecuteButtonOk);
            ButtonCancelCommand = new Common.DelegateCommand(ExecuteButtonCancel, CanExecuteButtonCancel);
            ButtonHelpCommand = new Common.DelegateCommand(ExecuteButtonHelp, CanExecuteButtonHelp);

            switch (button)
            {
                // None and OK leave the button enabled flags, labels and results at whatever the
                // base class set.
                case PopUpMessageButton.None:
                    break;
                case PopUpMessageButton.OK:
                    break;
                // OKCancel actually yields three buttons: OK relabelled as I Agree with an Ok
                // result, Cancel, and Help with a Help result.
                case PopUpMessageButton.OKCancel:
                    ButtonOkEnabled = true;
                    ButtonOkLabel = DeviceScreenResource.IAgree;
                    ButtonOkResult = UserInteractionResult.Ok;

                    ButtonCancelEnabled = true;
                    ButtonCancelLabel = DeviceScreenResource.Cancel;
                    ButtonCancelResult = UserInteractionResult.Cancel;

                    ButtonHelpEnabled = true;
                    ButtonHelpLabel = DeviceScreenResource.Help;
                    ButtonHelpResult = UserInteractionResult.Help;

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces the base Help handling with a call to the callback stored at construction.
        /// </summary>
        protected override void ExecuteButtonHelp(object obj)
        {
            ShowHelpCallback();
        }
    }
}

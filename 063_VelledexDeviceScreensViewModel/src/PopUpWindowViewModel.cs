/*
 * A base view model for pop-up dialogs with up to three buttons (OK, Cancel, Help), exposing
 * titles, labels, enabled flags and commands for a view to bind to. Derived classes supply the
 * button set through InitializeButtons, create the commands, and fill the protected result fields.
 * When a button's command runs, its Execute method stores that button's result in
 * InteractionResult and then invokes CloseAction. The owner of the window sets CloseAction and
 * reads InteractionResult after the window closes.
 */
namespace Velledex.DeviceScreens.ViewModel
{
    using System;
    using System.ComponentModel;
    using Common;
    using Interfaces;

    public abstract class PopUpWindowViewModel : INotifyPropertyChanged, IPopUpResult
    {
        /// <summary>
        /// Unlike the label and enabled properties, the command setters raise no change
        /// notification, so a binding sees a newly assigned command only if it reads the property
        /// again.
        /// </summary>
        private DelegateCommand _buttonOkCommand;
        private DelegateCommand _buttonCancelCommand;
        private DelegateCommand _buttonHelpCommand;
        private string _buttonOkLabel;
        private string _buttonCancelLabel;
        private string _buttonHelpLabel;
        private bool _buttonOkEnabled;
        private bool _buttonCancelEnabled;
        private bool _buttonHelpEnabled;
        private string _popUpWindowTitle;
        private string _popUpTitle;
        private UserInteractionResult _interactionResult;
        private Action _closeAction;

        /// <summary>
        /// Values copied into InteractionResult by the matching Execute method; a derived class
        /// sets them, and any it leaves unset hold the field's default value.
        /// </summary>
        protected UserInteractionResult ButtonOkResult;
        protected UserInteractionResult ButtonCancelResult;
        protected UserInteractionResult ButtonHelpResult;

        public DelegateCommand ButtonOkCommand
        {
            get
            {
                return this._buttonOkCommand;
            }
            set
            {
                this._buttonOkCommand = value;
            }
        }

        public DelegateCommand ButtonCancelCommand
        {
            get
            {
                return this._buttonCancelCommand;
            }
            set
            {
                this._buttonCancelCommand = value;
            }
        }

        public DelegateCommand ButtonHelpCommand
        {
            get
            {
                return this._buttonHelpCommand;
            }
            set
            {
                this._buttonHelpCommand = value;
            }
        }

        public string ButtonOkLabel
        {
            get
            {
                return this._buttonOkLabel;
            }
            set
            {
                this._buttonOkLabel = value;
                // The name passed must match the property name exactly, or bound controls will not
                // refresh.
                this.OnPropertyChanged("ButtonOkLabel");
            }
        }

        public string ButtonCancelLabel
        {
            get
            {
                return this._buttonCancelLabel;
            }
            set
            {
                this._buttonCancelLabel = value;
                this.OnPropertyChanged("ButtonCancelLabel");
            }
        }

        public string ButtonHelpLabel
        {
            get
            {
                return this._buttonHelpLabel;
            }
            set
            {
                this._buttonHelpLabel = value;
                this.OnPropertyChanged("ButtonHelpLabel");
            }
        }

        /// <summary>
        /// These flags are notified separately from the commands' CanExecute methods, which return
        /// true by default, so a view can bind IsEnabled to them independently.
        /// </summary>
        public bool ButtonOkEnabled
        {
            get
            {
                return this._buttonOkEnabled;
            }
            set
            {
                this._buttonOkEnabled = value;
                this.OnPropertyChanged("ButtonOkEnabled");
            }
        }

        public bool ButtonCancelEnabled
        {
            get
            {
                return this._buttonCancelEnabled;
            }
            set
            {
                this._buttonCancelEnabled = value;
                this.OnPropertyChanged("ButtonCancelEnabled");
            }
        }

        public bool ButtonHelpEnabled
        {
            get
            {
                return this._buttonHelpEnabled;
            }
            set
            {
                this._buttonHelpEnabled = value;
                this.OnPropertyChanged("ButtonHelpEnabled");
            }
        }

        public string PopUpWindowTitle
        {
            get
            {
                return this._popUpWindowTitle;
            }
            set
            {
                this._popUpWindowTitle = value;
                this.OnPropertyChanged("PopUpWindowTitle");
            }
        }

        public string PopUpTitle
        {
            get
            {
                return this._popUpTitle;
            }
            set
            {
                this._popUpTitle = value;
                this.OnPropertyChanged("PopUpTitle");
            }
        }

        /// <summary>
        /// Implemented by derived classes to set up labels, enabled flags, commands and results for
        /// the given button choice; the base constructor does not call it.
        /// </summary>
        protected abstract void InitializeButtons(PopUpMessageButton button);

        /// <summary>
        /// Holds its default value until a button executes, so a reader can't tell "no button
        /// pressed" from a result equal to that default.
        /// </summary>
        public UserInteractionResult InteractionResult
        {
            get
            {
                return this._interactionResult;
            }
            set
            {
                this._interactionResult = value;
            }
        }

        /// <summary>
        /// Set by whoever shows the window; when it is null, the Execute methods still record the
        /// result but nothing closes.
        /// </summary>
        public Action CloseAction
        {
            get
            {
                return this._closeAction;
            }
            set
            {
                this._closeAction = value;
            }
        }

        protected PopUpWindowViewModel(string windowTitle, string messageTitle)
        {
            // These setters raise PropertyChanged, but during construction no handler can be
            // subscribed yet, so nothing is notified.
            this.PopUpWindowTitle = windowTitle;
            this.PopUpTitle = messageTitle;
        }

        protected virtual bool CanExecuteButtonOk(object obj)
        {
            return true;
        }

        /// <summary>
        /// The result is stored before CloseAction runs, so code that reacts to the window closing
        /// already sees the chosen result.
        /// </summary>
        protected virtual void ExecuteButtonOk(object obj)
        {
            this.InteractionResult = ButtonOkResult;
            CloseAction?.Invoke();
        }

        protected virtual bool CanExecuteButtonCancel(object obj)
        {
            return true;
        }

        protected virtual void ExecuteButtonCancel(object obj)
        {
            this.InteractionResult = ButtonCancelResult;
            CloseAction?.Invoke();
        }

        protected virtual bool CanExecuteButtonHelp(object obj)
        {
            return true;
        }

        protected virtual void ExecuteButtonHelp(object obj)
        {
            this.InteractionResult = ButtonHelpResult;
            CloseAction?.Invoke();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

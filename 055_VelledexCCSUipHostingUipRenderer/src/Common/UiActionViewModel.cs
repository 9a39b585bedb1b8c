/*
 * Wraps a caller-supplied action as a bindable button command. The constructor rejects a null
 * label or action, stores them with the enabled flag, and builds a DelegateCommand whose execute
 * handler runs the stored action.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
using System;
using System.Windows.Threading;

namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
    public class UiActionViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and never null after it; it runs each time ButtonCommand
        /// executes.
        /// </summary>
        private readonly Action _executeAction;
        private string _label;
        private bool _isEnabled;
        private DelegateCommand _buttonCommand;

        #endregion Fields

        #region Public Properties

        public string Label
        {
            get => _label;
            set => _label = value;
        }
        public bool IsEnabled
        {
            get => _isEnabled;
            set => _isEnabled = value;
        }

        public DelegateCommand ButtonCommand
        {
            get => _buttonCommand;
            private set => _buttonCommand = value;
        }
        #endregion Public Properties


        public UiActionViewModel(string label, bool isEnabled, Action executeAction, Dispatcher dispatcher, ILogger logger)
            : base(dispatcher, logger)
        {
            if (label == null)
                throw new ArgumentNullException(nameof(label));

            if (executeAction == null)
                throw new ArgumentNullException(nameof(executeAction));

            Label = label;
            IsEnabled = isEnabled;
            _executeAction = executeAction;
            // The execute handler ignores the command parameter, and the can-execute delegate
            // ignores its argument and defers to OnCanExecuteButtonCommand.
            ButtonCommand = new DelegateCommand(ExecuteAction, obj => OnCanExecuteButtonCommand());
        }

        /// <summary>
        /// Always reports true, so the command runs whenever it is invoked.
        /// </summary>
        private bool OnCanExecuteButtonCommand() => true;

        /// <summary>
        /// The parameter is unused, so calling this directly does the same as executing
        /// ButtonCommand.
        /// </summary>
        public void ExecuteAction(object parameter)
        {
            _executeAction?.Invoke();
        }
    }
}

using System;
using System.Windows.Input;

namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
    /// <summary>
    /// Delegate commands are used by the ViewModel to execute commands that are needed
    /// to service events from the UI or within the ViewModel itself.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        /// <summary>
        /// Event that returns when the can execute status has been changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Constructor for the class.
        /// </summary>
        /// <param name="executeAction">Action to execute when the command is executed.</param>
        /// <param name="canExecuteAction">Action to evaluate when determining if the command can be executed.</param>
        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecuteAction)
        {
            _execute = executeAction;
            _canExecute = canExecuteAction;
        }

        /// <summary>
        /// Executes the delegate command action.
        /// </summary>
        /// <param name="parameter">Parameter to send to the execute command.</param>
        public void Execute(object parameter)
        {
            // A null execute action makes Execute a silent no-op rather than throwing.
            if(_execute != null)
            {
                _execute(parameter);
            }
        }

        /// <summary>
        /// Returns whether the command can be executed based on what is
        /// returned by the canExecuteAction.
        /// </summary>
        /// <param name="parameter">Parameter to pass to the can execute action.</param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // With no predicate supplied the command is always enabled.
            if(_canExecute != null)
            {
                return _canExecute(parameter);
            }
            return true;
        }

        /// <summary>
        /// Interface required for ICommand is to send a "can execute changed" to the UI.  This
        /// raises the event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Bindings only re-query CanExecute when this is raised, so call it whenever state
            // read by the predicate changes. Event args are passed as null, so handlers must not
            // dereference them.
            if(this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, null);
            }
        }
    }
}

/*
 * Generic command that casts each parameter to T before calling the given delegates; with no
 * predicate it can always execute.
 */
using System;
using System.Windows.Input;

namespace Velledex.DeviceScreens.Common
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null ? true : canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute.Invoke((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are discarded, so this command never announces a change in whether it can
            // execute.
            add { /* no-op */ }
            remove { /* no-op */ }
        }
    }
}

/*
 * Untyped command that passes the raw parameter to an optional execute action and an optional
 * predicate. A null action makes Execute do nothing, and a null predicate makes CanExecute return
 * true. CanExecuteChanged handlers are kept in one delegate field that is updated without locks,
 * and RaiseCanExecuteChanged notifies them when called.
 */
using System;
using System.Windows.Input;

namespace Velledex.DeviceScreens.Common
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> executeAction;
        private readonly Func<object, bool> canExecuteAction;

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecuteAction)
        {
            this.executeAction = executeAction;
            this.canExecuteAction = canExecuteAction;
        }

        public void Execute(object parameter)
        {
            if (executeAction != null)
            {
                executeAction(parameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            if (canExecuteAction != null)
            {
                return canExecuteAction(parameter);
            }

            return true;
        }

        private EventHandler canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler handler;
                EventHandler tempHandler;
                do
                {
                    handler = canExecuteChanged;
                    // Builds a new combined delegate from a snapshot; CompareExchange stores it
                    // only if the field still holds that snapshot, otherwise the loop retries, so
                    // concurrent subscriptions are not lost.
                    tempHandler = (EventHandler)Delegate.Combine(handler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(
                    ref canExecuteChanged, tempHandler, handler) != handler);
            }

            remove
            {
                EventHandler handler;
                EventHandler tempHandler;
                do
                {
                    handler = canExecuteChanged;
                    tempHandler = (EventHandler)Delegate.Remove(handler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(
                    ref canExecuteChanged, tempHandler, handler) != handler);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            if (canExecuteChanged != null)
            {
                // Passes this command as the sender and null as the event args.
                canExecuteChanged(this, null);
            }
        }
    }
}

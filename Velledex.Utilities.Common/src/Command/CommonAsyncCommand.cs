using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Velledex.Utilities.Common.Command
{
    /// <summary>
    /// A command whose action may return a task: while that task runs the command cannot execute
    /// again, so a second click does not start the work twice. CanExecuteChanged is raised when the
    /// work starts and when it ends, on the synchronization context (UI thread) it was started
    /// from. An exception thrown before the action returns its task reaches the caller of Execute.
    /// </summary>
    public class CommonAsyncCommand : ICommand
    {
        private readonly Func<object, Task> execute;
        private int isExecuting;

        public CommonAsyncCommand(Action<object> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            this.execute = parameter =>
            {
                execute(parameter);
                return Task.FromResult(true);
            };
        }

        public CommonAsyncCommand(Func<object, Task> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return Volatile.Read(ref isExecuting) == 0;
        }

        public void Execute(object parameter)
        {
            if (Interlocked.CompareExchange(ref isExecuting, 1, 0) != 0)
            {
                return;
            }

            SynchronizationContext context = SynchronizationContext.Current;
            RaiseCanExecuteChanged(context);

            Task work;
            try
            {
                work = execute(parameter) ?? Task.FromResult(true);
            }
            catch
            {
                Finish(context);
                throw;
            }

            if (work.IsCompleted)
            {
                Finish(context);
            }
            else
            {
                work.ContinueWith(_ => Finish(context), TaskScheduler.Default);
            }
        }

        private void Finish(SynchronizationContext context)
        {
            Volatile.Write(ref isExecuting, 0);
            RaiseCanExecuteChanged(context);
        }

        private void RaiseCanExecuteChanged(SynchronizationContext context)
        {
            EventHandler handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (context == null || context == SynchronizationContext.Current)
            {
                handler(this, EventArgs.Empty);
            }
            else
            {
                context.Post(_ => handler(this, EventArgs.Empty), null);
            }
        }
    }
}

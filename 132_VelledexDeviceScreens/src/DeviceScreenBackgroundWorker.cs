using System;
using System.ComponentModel;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// Base of the screen launchers: runs their work off the UI thread.
    /// </summary>
    public abstract class DeviceScreenBackgroundWorker
    {
        /// <summary>
        /// Runs doWork with the argument on a background thread, then completedCallback with the
        /// outcome (result or error) through the caller's synchronization context.
        /// </summary>
        /// <param name="argument">Argument handed to doWork.</param>
        /// <param name="doWork">Work to run.</param>
        /// <param name="completedCallback">Called when the work has ended.</param>
        protected void QueueWork(object argument, Action<DoWorkEventArgs> doWork, Action<RunWorkerCompletedEventArgs> completedCallback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => doWork(e);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                worker.Dispose();
                completedCallback(e);
            };
            worker.RunWorkerAsync(argument);
        }
    }
}

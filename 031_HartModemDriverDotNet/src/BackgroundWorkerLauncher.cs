/*
 * Starts a BackgroundWorker that runs a work callback on a pool thread, then a completion
 * callback, and returns the worker to the caller. Exceptions from setup or from either callback
 * are caught and discarded. The worker disposes itself after the completion callback returns.
 */
using System;
using System.ComponentModel;

/// <summary>
/// Provides a helper that runs asynchronous tasks on a BackgroundWorker.
/// </summary>
internal abstract class BackgroundWorkerLauncher
{
    protected BackgroundWorker StartBackgroundWorker(object argument,
                             Action<DoWorkEventArgs> doWork,
                             Action<RunWorkerCompletedEventArgs> whenFinished)
    {
        BackgroundWorker bw = null;

        try
        {
            bw = new BackgroundWorker();

            bw.DoWork += (sender, eventArgs) =>
            {
                try
                {
                    // Because exceptions are swallowed here, DoWork never ends by throwing, so the
                    // completion args carry no Error from this callback.
                    doWork(eventArgs);
                }
                catch (Exception)
                {
                }
            };

            bw.RunWorkerCompleted += (sender, eventArgs) =>
            {
                try
                {
                    whenFinished(eventArgs);

                    if (sender is BackgroundWorker b)
                        b.Dispose();
                }
                catch (Exception)
                {
                }
            };

            bw.RunWorkerAsync(argument);
        }
        catch (Exception)
        {
        }

        return bw;
    }
}

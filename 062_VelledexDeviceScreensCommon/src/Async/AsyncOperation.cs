/*
 * Runs a delegate on the thread pool and exposes the resulting Task through status, error and
 * logging views. Execute starts the work and stores it in Task. If the work has not finished yet,
 * Execute starts a watcher that awaits it and logs a cancellation, a failure or the final Status.
 * Status reduces TaskStatus to three states, and the flags and error properties all read from the
 * stored Task. The typed subclass starts its own Task<TReturn> and routes it through the base
 * Execute, so both views follow one run.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Async
{
    public class AsyncOperation : IAsyncOperation, IDisposable
    {
        #region fields & props

        protected readonly ILogger Logger;
        /// <summary>
        /// Both Execute methods pass its token to Task.Run, and the delegate never receives it, so
        /// cancelling it can only stop work that has not started yet.
        /// </summary>
        protected readonly CancellationTokenSource CancellationTokenSource;
        public readonly int TaskNotFound = -1;

        private Task task;
        private bool disposed;
        #endregion

        public AsyncOperation(ILogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            Logger = logger;
            CancellationTokenSource = new CancellationTokenSource();
        }

        public void Execute(Func<Task> task)
        {
            var execution = Task.Run(task.Invoke, CancellationTokenSource.Token);
            Task = execution;
            // A task that is already complete at this point gets no watcher, so nothing is logged
            // for it.
            if (!execution.IsCompleted)
                TaskWatcherAsync(execution);
        }

        /// <summary>
        /// Execute does not await this, so it keeps running after Execute returns. It catches every
        /// exception from the task after logging it. Exception and InnerException here read the
        /// stored Task property, which Execute set to this same task beforehand.
        /// </summary>
        protected async Task TaskWatcherAsync(Task task)
        {
            try
            {
                await task;
            }
            catch (TaskCanceledException)
            {
                Logger.Log(new LogEntry($"[{GetType().Name}] A TaskCanceledException exception occurred.", TraceEventType.Information));
            }
            catch (Exception)
            {
                var logEntry = new LogEntry($"[{GetType().Name}] An exception occurred while running an Async initialization", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", Exception);
                logEntry.ExtendedProperties.Add("InnerException", InnerException);
                Logger.Log(logEntry);
            }
            finally
            {
                // This runs on every outcome, and the task has finished by now, so the logged
                // Status is either Completed or Faulted.
                var logEntry = new LogEntry($"[{GetType().Name}]:", TraceEventType.Information);
                logEntry.ExtendedProperties.Add("Status", Status);
                logEntry.ExtendedProperties.Add("IsSuccessfullyCompleted", IsSuccessfullyCompleted);
                Logger.Log(logEntry);
            }
        }

        public Task Task
        {
            get { return task; }
            private set { task = value; }
        }

        public AsyncOperationTaskStatus Status
        {
            get
            {
                if (Task == null)
                    return AsyncOperationTaskStatus.TaskNotFound;

                var taskStatus = Task.Status;

                // Canceled maps to Faulted as well, so a cancelled run reports
                // IsSuccessfullyCompleted false and CanBeAwaited false.
                switch (taskStatus)
                {
                    case TaskStatus.RanToCompletion:
                        return AsyncOperationTaskStatus.Completed;
                    case TaskStatus.Faulted:
                    case TaskStatus.Canceled:
                        return AsyncOperationTaskStatus.Faulted;
                    default:
                        // Created, WaitingToRun and similar pending states all report CanBeAwaited,
                        // which is also what CanBeAwaited checks.
                        return AsyncOperationTaskStatus.CanBeAwaited;
                }
            }
        }

        public bool IsSuccessfullyCompleted
        {
            get { return this.Status == AsyncOperationTaskStatus.Completed; }
        }

        public bool CanBeAwaited
        {
            get { return this.Status == AsyncOperationTaskStatus.CanBeAwaited; }
        }

        public AggregateException Exception
        {
            get
            {
                // This is null unless the task faulted; a cancelled task also yields null.
                return this.Task.Exception;
            }
        }

        public Exception InnerException
        {
            get
            {
                // AggregateException.InnerException is the first wrapped exception; it is null
                // when nothing faulted.
                return this.Exception?.InnerException;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this.InnerException?.Message;
            }
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call returns at the disposed guard, and only the disposing branch sets that
        /// flag.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (!CancellationTokenSource.IsCancellationRequested)
                    CancellationTokenSource.Cancel();

                // Task.Dispose throws if the task has not finished, so a task still running is
                // left undisposed.
                if (task != null && task.IsCompleted)
                    task.Dispose();

                disposed = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed variant that keeps its own Task&lt;TReturn&gt;; the base Task property is still set
    /// through the base Execute, so Status and logging follow the same work.
    /// </summary>
    public class AsyncOperation<TReturn> : AsyncOperation
    {
        /// <summary>
        /// This is a separate private field from the base class's task field, and it backs the
        /// typed Task property.
        /// </summary>
        private Task<TReturn> task;

        public AsyncOperation(ILogger logger)
          : base(logger)
        { }

        public void Execute(Func<Task<TReturn>> task)
        {
            var execution = System.Threading.Tasks.Task.Run<TReturn>(task.Invoke, CancellationTokenSource.Token);
            Task = execution;
            // Task.Run(Func<Task>) unwraps the task it is given. The base Task is therefore a
            // proxy that finishes when execution does, and the delegate is not run a second time.
            base.Execute(() => execution);
        }

        /// <summary>
        /// This hides the base property. A caller holding an AsyncOperation reference sees the base
        /// proxy, while a caller holding AsyncOperation&lt;TReturn&gt; gets this
        /// Task&lt;TReturn&gt; and its Result.
        /// </summary>
        public new Task<TReturn> Task
        {
            get { return task; }
            private set { task = value; }
        }
    }
}

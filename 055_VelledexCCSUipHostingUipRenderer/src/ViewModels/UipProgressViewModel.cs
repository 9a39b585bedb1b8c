namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Common;
    using Velledex.CCS.UipHosting.UipRenderer.FdiClientServices;
    using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Logging;
    using Velledex.CCS.UipHosting.UipRenderer.Models;
    using Velledex.CCS.UipHosting.UipRenderer.Resources;
    using Fdi;
    using Fdi.Frame.Ui;
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    /// <summary>
    /// Represents the View Model which maintains the state of the control view and implements logics
    /// to process the commands from the user.
    /// </summary>
    public class UipProgressViewModel : BaseViewModel, IUipProgressViewModel, IProgressUpdateCallback, IDisposable
    {
        private readonly UipProgressModel uipProgressModel;

        private readonly IProgressClosingCallback progressClosingCallback;

        /// <summary>
        /// This is null when the operation cannot be cancelled. In that case CancelUiAction also
        /// stays null.
        /// </summary>
        private readonly CancelEventHandler progressCancelEventHandler;

        private string progressLabel;

        private int progressValue;

        private string progressMessage;

        private UiActionViewModel cancelUiAction;

        /// <summary>
        /// Gets or sets the progress label text.
        /// </summary>
        public string ProgressLabel
        {
            get { return this.progressLabel; }
            set { this.progressLabel = value; this.OnPropertyChanged(nameof(this.ProgressLabel)); }
        }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        public int ProgressValue
        {
            get { return this.progressValue; }
            set { this.progressValue = value; this.OnPropertyChanged(nameof(this.ProgressValue)); }
        }

        /// <summary>
        /// Gets or sets the progress message text.
        /// </summary>
        public string ProgressMessage
        {
            get { return this.progressMessage; }
            set { this.progressMessage = value; this.OnPropertyChanged(nameof(this.ProgressMessage)); }
        }

        /// <summary>
        /// Gets or sets the cancel ui action.
        /// </summary>
        public UiActionViewModel CancelUiAction
        {
            get { return this.cancelUiAction; }
            set { this.cancelUiAction = value; this.OnPropertyChanged(nameof(this.CancelUiAction)); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UipProgressViewModel"/> class.
        /// </summary>
        /// <param name="uipProgressModel">An instance of the <see cref="UipProgressModel"/> class.</param>
        /// <param name="progressClosingCallback">An instance of the <see cref="IProgressClosingCallback"/> class.</param>
        /// <param name="dispatcher">An instance of the dispatcher corresponding to the main UI thread.</param>
        /// <param name="logger">An instance of the logger to be used while logging exception details.</param>
        public UipProgressViewModel(
            UipProgressModel uipProgressModel,
            IProgressClosingCallback progressClosingCallback,
            Dispatcher dispatcher,
            ILogger logger)
            : base(dispatcher, logger)
        {
            // The logger is not checked here and is passed to the base class as given.
            if (uipProgressModel == null)
            {
                throw new ArgumentNullException(nameof(uipProgressModel));
            }

            if (progressClosingCallback == null)
            {
                throw new ArgumentNullException(nameof(progressClosingCallback));
            }

            if (dispatcher == null)
            {
                throw new ArgumentNullException(nameof(dispatcher));
            }

            // The label and value are set through their properties, so change notification is
            // raised before the model is stored.
            this.ProgressLabel = UipHostingResource.LoadingUipBusyMessage;
            // Starting at 0 lets the first update with a positive percentage be accepted.
            this.ProgressValue = 0;
            this.uipProgressModel = uipProgressModel;

            // Add the ui action to cancel the progress
            if (this.uipProgressModel.CancelEventHandler != null)
            {
                // Cache the event handler so that it can be invoked later
                this.progressCancelEventHandler = this.uipProgressModel.CancelEventHandler;

                // Create the ui action for progress cancellation
                this.CancelUiAction = new UiActionViewModel(UipHostingResource.Cancel, true, this.OnProgressCancelled, dispatcher, logger);
            }

            // The model forwards progress to this instance from here on. Dispose clears this link
            // so updates stop reaching a discarded view model.
            this.uipProgressModel.ProgressCallback = this;
            this.progressClosingCallback = progressClosingCallback;
        }

        /// <summary>
        /// Handles the cancellation event of the progress and invokes the registered event handler.
        /// </summary>
        private void OnProgressCancelled()
        {
            // The handler is cached only when the model supplied one. Without it no cancel action
            // is created, so this is not reached.
            this.progressCancelEventHandler?.Invoke();
        }

        /// <summary>
        /// This method is invoked when the service has completed a progress fragment.
        /// </summary>
        /// <param name="progressInfo">The <see cref="ProgressInfo"/> object representing the completed progress fragment.</param>
        /// <remarks>Even if the <see cref="ProgressInfo" /> object does not contain progress-complete information 
        /// (that is, the Message property is null and the PercentComplete and SubLevelCount 
        /// properties are both 0), this method is expected to conclude gracefully; that is, to 
        /// display the progress information given and then to remove its progress UI to allow 
        /// other messages to be displayed. This is to be preferred to throwing an exception 
        /// or otherwise creating a more catastrophic form of failure, both because such a 
        /// progress-less progress-dialog box is a common practice, and because the service 
        /// cannot be expected to always insert progress-complete notifications, such as 
        /// during an unexpected cancellation.</remarks>
        public async Task EndProgressAsync(ProgressInfo progressInfo)
        {
            try
            {
                // The logged message and value are the ones before this final update is applied.
                this.Logger.Log(new UipProgressLogEntry($"EndProgress is now being processed. ProgressMessage: {this.ProgressMessage} ProgressValue: {this.ProgressValue}.", TraceEventType.Information));

                // Update the latest progress details.
                this.ProgressMessage = progressInfo.Message;
                // Unlike UpdateProgressAsync, this assigns the final percentage with no range or
                // forward-only check, so the shown value may drop, for example to 0 when the
                // service sends no completion data.
                this.ProgressValue = progressInfo.PercentComplete;

                // Invoke the registered event handler to notify that the progress is completed.
                await this.progressClosingCallback.OnProgressClosingAsync(this);
            }
            catch (Exception exception)
            {
                // Exceptions are logged and not rethrown, so the returned task always completes
                // normally. If a step before the closing callback throws, the host is not
                // notified.
                UipProgressLogEntry errorLogEntry = new UipProgressLogEntry($"An exception occurred while processing the EndProgressAsync. ProgressMessage: {this.ProgressMessage} ProgressValue: {this.ProgressValue}.", TraceEventType.Error);
                errorLogEntry.ExtendedProperties.Add(nameof(Exception), exception);
                this.Logger.Log(errorLogEntry);
            }
        }

        /// <summary>
        /// This method is invoked whenever the service has an update of progress.
        /// </summary>
        /// <param name="progressInfo">The <see cref="ProgressInfo" /> must be populated with the following information:                                   
        /// Message - The progress message.                                   
        /// PercentComplete - Integer value representing a percentage of completion.                                   
        /// SubLevelCount - integer value representing sub processing messages that would continue to completion before displaying progress.
        /// </param>
        public Task UpdateProgressAsync(ProgressInfo progressInfo)
        {
            try
            {
                UipProgressLogEntry logEntry = new UipProgressLogEntry($"UpdateProgressAsync called... ProgressMessage: {this.ProgressMessage} ProgressValue: {this.ProgressValue}.", TraceEventType.Information);
                this.Logger.Log(logEntry);

                // Replace the message with the latest message.
                this.ProgressMessage = progressInfo.Message;

                // Only move the progress value forward within the valid range.
                if (progressInfo.PercentComplete > 0 && progressInfo.PercentComplete <= 100 && progressInfo.PercentComplete > this.ProgressValue && this.ProgressValue != 100)
                {
                    // The value only moves forward: updates of 0 or less, above 100, or not above
                    // the current value are ignored, and once 100 is reached it never changes
                    // here. For example, at 40 an update of 30 or 120 is ignored and 60 is
                    // accepted.
                    this.ProgressValue = progressInfo.PercentComplete;
                }

                // The progress is complete.
                if (this.ProgressValue == 100)
                {
                    // This runs on every update once the value is 100, so the completed label
                    // stays set and the cancel action stays removed even if later messages arrive.
                    this.ProgressLabel = UipHostingResource.LoadingUipProgressCompleted;

                    // Remove the cancel button from the label area since the progress is completed.
                    this.CancelUiAction = null;
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so the caller always receives a completed
                // task.
                UipProgressLogEntry errorLogEntry = new UipProgressLogEntry($"An exception occurred while processing the UpdateProgressAsync. ProgressMessage: {this.ProgressMessage} ProgressValue: {this.ProgressValue}.", TraceEventType.Error);
                errorLogEntry.ExtendedProperties.Add(nameof(Exception), exception);
                this.Logger.Log(errorLogEntry);
            }

            // Just indicate that the task is completed and there is nothing for the calling code to wait for.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // No finalizer exists, so disposing is always true and only the managed callback link
            // is released.
            this.Dispose(true);
        }

        /// <summary>
        /// Performs dispose related tasks.
        /// </summary>
        /// <param name="disposing">A value indicating whether the method is called from <see cref="Dispose()"/>.</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the link set in the constructor. It is not checked whether another view
                // model has since replaced it.
                this.uipProgressModel.ProgressCallback = null;
            }
        }
    }
}

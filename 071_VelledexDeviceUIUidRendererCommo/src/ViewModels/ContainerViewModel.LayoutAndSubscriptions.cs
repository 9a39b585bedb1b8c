using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Runtime.CompilerServices;


namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Represents an item view model that can contain other item view models.
    /// </summary>
    public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel
        , IUipLaunchCallback
        , IPublishing<PublishContentResult, SubscribeToModelGoneResult>
    {
        private void HandleEditDisplayContent(IUidLayout<IUidEditDisplayContent> uidEditDisplay)
        {
            // The caller passes the result of an "as" cast, so content that is not an edit-display
            // layout fails here rather than being treated as a load error.
            if (uidEditDisplay == null) throw new ArgumentNullException(nameof(uidEditDisplay));



            // Serializes content updates so Status, Content, Label and Help are written together
            // as one set.
            lock (_contentLock)
            {
                SingleResult<IUidEditDisplayContent> returnValue = uidEditDisplay.GetContent();
                // A null result, a failed status or missing data all take the error branch below.
                if (returnValue != null && returnValue.Status.IsSuccessful && returnValue.Data != null)
                {
                    Status = returnValue.Status;
                    Content = returnValue.Data;

                    Label  = ExtractData(((IUidEditDisplayContent)Content).GetLabel(), string.Empty);
                    Help   = ExtractData(((IUidEditDisplayContent)Content).GetHelp(),  string.Empty);
                }
                else
                {
                    const string message = "Unsuccessful GetContent(...) result.";
                    const StatusType type = StatusType.Error;
                    // When returnValue is null the inner list holds a single null entry rather
                    // than being empty.
                    var innerStatus = new List<Status> { returnValue?.Status };
                    Status = new Status(message, type, innerStatus, false);
                    State  = ItemState.Error;

                    // Marks the item as a configuration error in addition to setting State to
                    // Error.
                    SetErrorState(ErrorState.ErrorLoading);
                }
            }
        }

        /// <summary>
        /// Checks the value is returned from the async API call to the C-Library. If not,
        /// logging message is written in the log.</summary>
        /// <typeparam name="T">Returned data from the func. Typically will be GetResult
        /// or SingleResult</typeparam>
        /// <param name="returnValue">The API's returned value from the async call to the C-Library. </param>
        protected void CheckReturnValue<T>(SingleResult<T> returnValue)
        {
           string message;
            // A null result and a null Status get the same message; only a non-null Status can be
            // reported as successful or unsuccessful.
            if (returnValue == null)
            {
                message = string.Format("[NULL] Container Content GetData()", Array.Empty<object>());
                Logger.Log(new LogEntry(message, TraceEventType.Error));
                return;
            }

            if (returnValue.Status == null)
            {
                message = string.Format("[NULL] Container Content GetData()", Array.Empty<object>());
                Logger.Log(new LogEntry(message, TraceEventType.Error));
                return;
            }

            if (returnValue.Status.IsSuccessful)
            {
                message = string.Format("[SUCCESSFUL] Container GetData(): {0}", returnValue);
                Logger.Log(new LogEntry(message, TraceEventType.Information));
                return;
            }


            message = string.Format("[UNSUCCESSFUL] Container GetData(): {0}",returnValue);
            Logger.Log(new LogEntry(message, TraceEventType.Information));
        }

        /// <summary>
        /// Returns the UidContent associated with this container.
        /// </summary>
        /// <returns>The UidContent associated with this container.</returns>
        public IUidContent GetUidContent()
        {
            return Content;
        }

        ///<summary>Releases this UI item.</summary>
        ///<remarks>This method implements the <see cref="IReleasable"/> interface method.</remarks>
        public async Task ReleaseUiItemsAsync() { await DisposeAsync(); }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ContainerViewModel"/>
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        /// <returns>This method does not return a value.</returns>
        protected override void Dispose(bool disposing)
        {
            // Repeat calls return here, so resources are released at most once; _isDisposed is set only
            // after the release steps below.
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Started without awaiting, so Dispose returns before ReleaseUidAsync finishes and
                // any exception it raises is not seen here.
                Task.Run(ReleaseUidAsync).ConfigureAwait(false);

                // Each field is nulled after release so that later code and repeat paths find
                // nothing left to dispose.
                if (_layoutContentProcessor != null)
                {
                    _layoutContentProcessor.Dispose();
                    _layoutContentProcessor = null;
                }

                if (SubWindowLaunchNotificationCallback != null)
                {
                    SubWindowLaunchNotificationCallback = null;
                }

                if (ParameterChangeNotificationCallback != null)
                {
                    ParameterChangeNotificationCallback = null;
                }

                if (LayoutManager != null)
                {
                    LayoutManager.Dispose();
                    LayoutManager = null;
                }

                if (_pendingPublishContentResultStateChanges != null)
                {
                    _pendingPublishContentResultStateChanges.Clear();
                    _pendingPublishContentResultStateChanges = null;
                }
            }

            // Set even when disposing is false, so a later managed Dispose call will not release
            // the managed resources.
            _isDisposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Force the content to be processed by the ProcessLayout
        /// </summary>
        /// <returns></returns>
        public virtual async Task<ProcessLayoutResult> ProcessLayoutAsync(ICollection<IItemViewModel> itemCollection)
        {
            // Yields so the caller gets control back before the result is built, even though no
            // layout work is done here.
            await Task.Yield();

            var result = new ProcessLayoutResult(Status);

            return result;
        }

        /// <summary>
        /// Assigns the SpanCounts from the layoutAttributes to our LayoutAttributes.
        /// If not set to 0, then all three of the layoutattributes (X,Y,Z) will
        /// be overridden by the container's layout attributes.
        /// </summary>
        protected virtual void AssignSpanCount()
        {
            XSpanCount   = LayoutManager.ContainerXSpan;
            YSpanCount   = LayoutManager.ContainerYSpan;
        }

        /// <summary>
        /// Disposes the content processor if not null
        /// </summary>
        protected void DisposeContentProcessor()
        {
            try
            {
                if (_layoutContentProcessor != null)
                {
                    _layoutContentProcessor.Dispose();
                    _layoutContentProcessor = null;
                }
            }
            catch (Exception)
            {
                Logger.Log(new ContainerLogEntry(
                               GetType().Name + "-" + Label  +" :",
                               "An Exception occurred while disposing the Content Processor",
                               TraceEventType.Error));
            }
        }
        #region Populate Containers Methods

        /// <summary>Ends a call to the PopulatItems method that was made via the BeginPopulateSummaryPage method.</summary>
        /// <param name="ar">Represents the status of an asynchronous operation.</param>
        /// <returns>a Status object indicated the status of the operation.</returns>
        public virtual Status EndPopulatItems(IAsyncResult ar)
        {
            Status status;

            try
            {
                // A wrong IAsyncResult type throws InvalidCastException, which is caught below
                // like any exception raised by the operation.
                status = ((AsyncResult<Status>) ar).EndInvoke();
            }
            catch (Exception)
            {
                // The failure becomes an Exception status with no message, so the original
                // exception detail is not kept.
                status = new Status(null, StatusType.Exception);
            }

            return status;
        }

        ///<summary>Processes the specified <see cref="IUidContent"/> render this UI item's container's
        /// content and each of it's children contents.
        ///</summary>
        ///<remarks>This method implements the <see cref="IContainerViewModel"/> interface method.</remarks>
        public virtual async Task UpdateContentAsync(IUidContent uidContent)
        {
            Content = uidContent;
            // Status is reset first so that a failure in HandleEditDisplayContent replaces it
            // rather than being mixed with an earlier status.
            this.Status = new Status();

            //uidContent should have our new layout to process
            var uidEditDisplay = uidContent as IUidLayout<IUidEditDisplayContent>;
            HandleEditDisplayContent(uidEditDisplay);

            // ToList passes a snapshot, so changes to ItemsCollection during processing do not
            // affect this call.
            await ProcessLayoutAsync(ItemList.ToList());
        }
        #endregion

        /// <summary>
        /// Initialize the container's Property Control data.
        /// </summary>
        /// <returns></returns>
        public virtual async Task<Status> InitializeDataAsync()
        {
            // Nothing below assigns Status, so the value returned is null unless Status is set
            // elsewhere while GetContentAsync is awaited.
            Status       = null;  // always set to null so the Status is refreshed for this method
            var _data    = await ContentProcessor.GetContentAsync();

            // A null result leaves Label, Help and ViewModelType unchanged.
            if (_data != null)
            {
                Label     = _data.Label;
                Help      = _data.Help;
                ViewModelType = _data.ViewModelType;
            }

            // The items of the content are initialized with the container, which is then ready
            // (unless its content failed to load).
            await Task.WhenAll((ItemList?.ToList() ?? new List<IItemViewModel>()).OfType<IItemViewModelDataInitialization>().Select(item => item.InitializeDataAsync()));
            if (State != ItemState.Error)
            {
                State = ItemState.Ready;
            }

            return Status;
        }

        #region Subscriptions

        /// <summary>
        /// Initiates a subscrition asynchronously for a ContentViewModel.
        /// </summary>   
        /// <returns></returns>
        public async Task<Status> InitiateSubscriptionAsync()
        {
            // Processing marks the attempt as in progress; any other final state is set only by
            // the branches below.
            SubscriptionState = SubscriptionState.Processing;

            //Intiate content view model subscription
            //if subscription is needed... note that in some cases subscrtipions for some content view models are not requried
            var status = await GetDataAsync();
            // GetDataAsync returns null when publishing fails, so that case sets
            // UnsuccessfullySubscribed and returns null.
            if (status != null && status.IsSuccessful)
            {
                // possible already successfully subscribed.
                if (SubscriptionState != SubscriptionState.SuccessfullySubscribed)
                {
                    status = await SubscribeAsync();
                    if (status != null)
                    {
                        if (status.IsSuccessful)
                        {
                            // possible already successfully subscribed.
                            if (SubscriptionState != SubscriptionState.SuccessfullySubscribed)
                            {
                                SubscriptionState = SubscriptionState.SuccessfullySubscribed;
                            }
                        }
                        else
                        {
                            Status = status;

                            // possible already successfully subscribed.
                            if (SubscriptionState != SubscriptionState.SuccessfullySubscribed)
                            {
                                SubscriptionState = SubscriptionState.UnsuccessfullySubscribed;
                            }
                        }
                    }
                    else
                    {
                        // possible already successfully subscribed.
                        if (SubscriptionState != SubscriptionState.SuccessfullySubscribed)
                        {
                            SubscriptionState = SubscriptionState.UnsuccessfullySubscribed;
                        }

                        // Status is always set here, even when the state was kept as
                        // SuccessfullySubscribed.
                        Status = new Status(
                            "Unable to Subscribe: status was null; Subscribe did not return a status.", //DPC-25170
                            StatusType.Error);
                    }
                }
            }
            else
            {
                SubscriptionState = SubscriptionState.UnsuccessfullySubscribed;
            }

            return status;
        }

        /// <summary>Unsubscribes this instance.</summary>
        /// <returns>a Status object</returns>
        public async Task<Status> UnsubscribeAsync()
        {
            Status status = Status ?? new Status();

            // Only a subscribed item is unmarked; any other state records PendingMarks and returns
            // the existing Status, or a new one when it is null.
            switch (SubscriptionState)
            {
                case SubscriptionState.Subscribed:
                case SubscriptionState.SuccessfullySubscribed:
                    status = await this.UnmarkAsync();
                    break;
                default:
                    SubscriptionState = SubscriptionState.PendingMarks;
                    break;
            }

            return status;
        }

        private async Task<Status> GetDataAsync()
        {
            // Publishes with no arguments; a successful result's data is pushed onto _pendingPublishContentResultStateChanges for later
            // use.
            SingleResult<PublishContentResult> publishContentResult = await ContentProcessor.PublishAsync(null, null);

            if (publishContentResult != null && publishContentResult.Status.IsSuccessful)
            {
                _pendingPublishContentResultStateChanges.Push(publishContentResult.Data);
                return publishContentResult.Status;
            }

            // null tells InitiateSubscriptionAsync that publishing failed.
            return default;
        }

        private async Task<Status> UnmarkAsync()
        {
            try
            {
                var modelGoneResult = await ContentProcessor.SubscribeToModelGoneAsync();

                // Only a ModelGone reply yields its status; otherwise null is returned, and
                // UnsubscribeAsync passes that on to its caller.
                if (modelGoneResult.Data.ModelGone)
                {
                    return modelGoneResult.Status;
                }
            }
            catch (Exception err)
            {
                // Exceptions from the call are reported as an error status instead of being thrown
                // to the caller.
                return new Status(err, StatusType.Error);
            }

            return default;
        }

        #endregion
    }
}

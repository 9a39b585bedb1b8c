/*
 * Converts a DeviceUI selection response into a CCS SelectionResponse and forwards it
 * asynchronously to an injected ISelectionResponseCallback. BeginInvokeResponse reads the selected
 * index and abort flag, creates an AsyncResult<Status> for the caller and passes that result as
 * the state of BeginRespondAction. OnRespondActionCompleted then ends the callback's call, logs
 * any failed Status and completes the caller's result with it. Dispose clears the callback, after
 * which a late completion is ignored.
 */
namespace Velledex.DeviceUI.Actions.Common.ActionResponse
{
    using System;

    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceUI.Actions.Interfaces;

    public class SelectionActionResponse : ActionResponse
    {
        /// <summary>
        /// Set once by the constructor and cleared only by Dispose; a null value makes
        /// OnRespondActionCompleted skip its work.
        /// </summary>
        private ISelectionResponseCallback selectionResponseCallback;

        public SelectionActionResponse(ISelectionResponseCallback selectionResponseCallback, ILogger logger)
            : base(logger)
        {
            if (selectionResponseCallback == null)
            {
                throw new ArgumentNullException("selectionResponseCallback");
            }

            this.selectionResponseCallback = selectionResponseCallback;
        }

        public override IAsyncResult BeginInvokeResponse(IActionResponseInfo actionResponseInfo, AsyncCallback callback, object state)
        {
            if (actionResponseInfo == null)
            {
                throw new ArgumentNullException("actionResponseInfo");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            // This result is both returned to the caller and handed to BeginRespondAction as its
            // state, which is how OnRespondActionCompleted finds it again.
            AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);

            try
            {
                //
                // This method is called when a Selection action response has been generated
                // by the DeviceUI. The Action was to display a table of items and the response
                // will contain the selected item, which is provided in the actionResponseInfo.Value
                // and gives the Selection Index.
                // pass the response to the CCS abort type and selection index value for processing.
                //

                uint selectionIndex = 0;

                // An ISelectionItem is read directly; an IUidRequest is unwrapped one level. If
                // that inner object is not an ISelectionItem, the index stays 0. Any other value
                // type, including null, throws.
                if (actionResponseInfo.Value is ISelectionItem)
                {
                    selectionIndex = ((ISelectionItem)actionResponseInfo.Value).SelectedIndex;
                }
                else if (actionResponseInfo.Value is IUidRequest)
                {
                    IActionResponseObject selectionObject = ((IUidRequest)actionResponseInfo.Value).SelectionItemResponseObject;

                    if (selectionObject is ISelectionItem)
                    {
                        selectionIndex = ((ISelectionItem)selectionObject).SelectedIndex;
                    }
                }
                else
                {
                    throw new ArgumentException("Invalid type for IActionResponseInfo.Value... The object of Type 'uint' is expected for this method.", "actionResponseInfo");
                }

                AbortTypeEnum abortType = AbortTypeEnum.None;

                // Only two outcomes are produced: UserAbort when the user aborted, otherwise None,
                // with the index sent either way.
                if (actionResponseInfo.IsAborted)
                {
                    abortType = AbortTypeEnum.UserAbort;
                }

                //
                // just wrap up the Abort type and Selection index into a CCS
                // respond action structure and pass to the CCS interface instance which was
                // provided to us a instantiation.
                //

                SelectionResponse selectionResponse = new SelectionResponse(abortType, selectionIndex);

                // OnRespondActionCompleted receives the callback's IAsyncResult, whose AsyncState
                // is the asyncResult created above.
                selectionResponseCallback.BeginRespondAction(selectionResponse, OnRespondActionCompleted, asyncResult);
                return asyncResult;
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so the caller gets no IAsyncResult and the
                // completion handler never runs for this call.
                Logger.Log(new LogEntry(string.Format("An exception occurred while Invoking the ParameterInputActionResponse callback. Exception: {0}\n", ex), System.Diagnostics.TraceEventType.Error));
                throw;
            }
        }

        protected void OnRespondActionCompleted(IAsyncResult ar)
        {
            try
            {
                // After Dispose the callback is null, so neither EndRespondAction is called nor
                // the caller's result completed.
                if (ar != null && this.selectionResponseCallback != null)
                {
                    Status status = this.selectionResponseCallback.EndRespondAction(ar);

                    // A null status is not logged and is passed on to the caller as is.
                    if (status != null && !status.IsSuccessful)
                    {
                        Logger.Log(new LogEntry(String.Format("EndRespondAction returned a failed Status. StatusData: {0}\n", status.StatusData), System.Diagnostics.TraceEventType.Error) { ExtendedProperties = { { "Status", status } } });
                    }

                    // The cast relies on BeginInvokeResponse always passing an AsyncResult<Status>
                    // as the state.
                    if (ar.AsyncState != null)
                    {
                        ((AsyncResult<Status>)ar.AsyncState).SetAsCompleted(status, null, false);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log(new LogEntry(String.Format("An exception occurred while processing the OnRespondActionCompleted callback. Exception: {0}\n", exception), System.Diagnostics.TraceEventType.Error));

                // Instead of rethrowing, the caller's result is completed with a Warning status so
                // anyone waiting on it still gets a completion.
                if (ar != null)
                {
                    if (ar.AsyncState != null)
                    {
                        ((AsyncResult<Status>)ar.AsyncState).SetAsCompleted(new Status(null, StatusType.Warning), null, false);
                    }
                }
            }
        }

        public override void Dispose()
        {
            // Nulling the callback is the only cleanup; any call still pending will find it null
            // when it completes.
            this.selectionResponseCallback = null;
        }
    }
}

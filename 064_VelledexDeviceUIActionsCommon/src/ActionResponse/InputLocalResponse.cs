/*
 * Turns an action response from the device UI into a control-system input local response and sends
 * it asynchronously through the callback object given to the constructor. The response carries an
 * abort type and the entered value. BeginInvokeResponse validates its arguments, builds the
 * response, and passes its own AsyncResult<Status> as the state of BeginRespondAction.
 * OnBeginInvokeResponseCompleted reads that AsyncResult back from AsyncState, ends the call, logs
 * a failed Status, and completes it with the returned Status, or with an error Status after an
 * exception. Dispose clears the callback reference, after which a pending completion no longer
 * ends the call.
 */
using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Actions.Interfaces;

namespace Velledex.DeviceUI.Actions.Common.ActionResponse
{
    /// <summary>
    ///     The Input Local Response.
    /// </summary>
    public class InputLocalResponse : Interfaces.ActionResponse
    {
        #region Member Variables

        /// <summary>
        /// Target of every response; assigned once by the constructor, set to null by Dispose, and
        /// checked for null in the completion handler before use.
        /// </summary>
        private IInputLocalResponseCallback inputLocalResponseCallback;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the InputLocalResponse class.
        /// </summary>
        public InputLocalResponse(IInputLocalResponseCallback inputLocalResponseCallback, ILogger logger)
            : base(logger)
        {
            // Rejecting null here lets BeginInvokeResponse call the callback without its own null
            // check.
            if (inputLocalResponseCallback == null)
            {
                throw new ArgumentNullException("inputLocalResponseCallback");
            }

            this.inputLocalResponseCallback = inputLocalResponseCallback;
        }

        #endregion

        #region ActionResponse Members

        /// <summary>
        /// Begin handling the InputLocalResponse action with callback.
        /// </summary>
        /// <param name="actionResponseInfo">The action response info. The value of this paramater differs based on the type of device variable action response requested.</param>
        /// <param name="callback">The async callback.</param>
        /// <param name="state">The async state.</param>
        /// <returns>The AsyncResult.</returns>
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

            // The same object is returned to the caller and handed to BeginRespondAction as its
            // state, which is how the completion handler finds the result to complete.
            AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);

            try
            {
                object result = null;
                // For example, an IInputLocalVariable value with IsAborted false sends None and
                // the variable's Value, while a null value with IsAborted true sends Abort and a
                // null result.
                AbortTypeEnum response = AbortTypeEnum.None;

                // Any other value type, including null, is rejected unless the prompt was
                // aborted.
                if (actionResponseInfo.Value is IInputLocalVariable)
                {
                    result = ((IInputLocalVariable)actionResponseInfo.Value).Value;
                    response = AbortTypeEnum.None;
                }
                else if (!actionResponseInfo.IsAborted)
                {
                    throw new ArgumentException("Invalid type for IActionResponseInfo.Value... The object of Type 'IInputLocalVariable' is expected for this method.",
                        "actionResponseInfo");
                }

                // Checked after the type test, so an aborted prompt that still carries a variable
                // sends Abort together with that variable's value.
                if (actionResponseInfo.IsAborted)
                {
                    response = AbortTypeEnum.Abort;
                }

                Velledex.CCS.Common.Actions.InputLocalResponse inputLocalResponse = new Velledex.CCS.Common.Actions.InputLocalResponse(response, result);

                // Start the async action process to the ControlSystem
                inputLocalResponseCallback.BeginRespondAction(inputLocalResponse, OnBeginInvokeResponseCompleted, asyncResult);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so the caller receives the exception
                // instead of an AsyncResult.
                Logger.Log(new LogEntry(string.Format("An exception occurred while Invoking the InputLocalResponse callback. Exception: {0}\n", ex), System.Diagnostics.TraceEventType.Error));
                throw;
            }

            return asyncResult;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public override void Dispose()
        {
            inputLocalResponseCallback = null;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The OnBeginInvokeResponseCompleted callback.
        /// </summary>
        /// <param name="iar">The IAsyncResult.</param>
        private void OnBeginInvokeResponseCompleted(IAsyncResult iar)
        {
            Status status = null;

            try
            {
                if (iar != null && inputLocalResponseCallback != null)
                {
                    // Ends the call started in BeginInvokeResponse; iar is the result of
                    // BeginRespondAction, whose AsyncState is the AsyncResult<Status> passed
                    // there.
                    status = inputLocalResponseCallback.EndRespondAction(iar);

                    // A null Status is not logged and is passed on unchanged as the completion
                    // value.
                    if (status != null && !status.IsSuccessful)
                    {
                        var logEntry = new LogEntry(string.Format("EndRespondAction returned a failed Status. StatusData: {0}\n", status.StatusData), System.Diagnostics.TraceEventType.Error);

                        logEntry.ExtendedProperties.Add("Status", status);

                        Logger.Log(logEntry);
                    }

                    if (iar.AsyncState != null)
                    {
                        ((AsyncResult<Status>)iar.AsyncState).SetAsCompleted(status, null, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while ending or logging still completes the caller's AsyncResult, with
                // an error Status carrying no data, so the caller is not left waiting.
                Logger.Log(new LogEntry(string.Format("An exception occurred while processing the OnRespondActionCompleted callback. Exception: {0}\n", ex), System.Diagnostics.TraceEventType.Error));

                if (iar != null && iar.AsyncState != null)
                {
                    ((AsyncResult<Status>)iar.AsyncState).SetAsCompleted(new Status(null, StatusType.Error), null, false);
                }
            }
        }
        #endregion
    }
}

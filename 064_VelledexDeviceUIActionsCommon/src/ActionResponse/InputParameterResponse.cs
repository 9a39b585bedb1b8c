/*
 * Turns an action response from the device UI into a control-system parameter input response and
 * sends it asynchronously through the callback object given to the constructor. The response
 * carries only a response code. BeginInvokeResponse chooses the code from the abort flags and the
 * type of Value, then passes its own AsyncResult<Status> as the state of BeginRespondAction.
 * OnBeginInvokeResponseCompleted recovers that AsyncResult from AsyncState, ends the call, logs a
 * failed Status, and completes it with the returned Status or with an error Status. The parameter
 * view model itself is not forwarded, only whether one was present; Dispose clears the callback
 * reference.
 */
using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.Actions.Common.ActionResponse
{
    /// <summary>
    /// The Input Parameter Response.
    /// </summary>
    public class InputParameterResponse : Interfaces.ActionResponse
    {
        #region Member Variables

        /// <summary>
        /// Set once by the constructor and cleared by Dispose; the completion handler skips ending
        /// the call when it is null.
        /// </summary>
        private IParameterInputActionResponseCallback parameterInputActionResponseCallback;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the InputParameterResponse class.
        /// </summary>
        public InputParameterResponse(IParameterInputActionResponseCallback parameterInputActionResponseCallback, ILogger logger)
            : base(logger)
        {
            // Rejecting null here lets BeginInvokeResponse call the callback without its own null
            // check.
            if (parameterInputActionResponseCallback == null)
            {
                throw new ArgumentNullException("parameterInputActionResponseCallback");
            }

            this.parameterInputActionResponseCallback = parameterInputActionResponseCallback;
        }

        #endregion

        #region ActionResponse Members

        /// <summary>
        /// Begin handling the InputParameterResponse action with callback.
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

            // Returned to the caller and also used as the state of BeginRespondAction so
            // OnBeginInvokeResponseCompleted can complete it.
            AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);

            try
            {
                // This default code is sent whenever no branch below changes it: when IsAborted is
                // true without IsVariableActionAborted, or when Value is null.
                ParameterInputActionResponseCode response = ParameterInputActionResponseCode.InvalidReponse;

                // A variable-level abort wins over every other input, including IsAborted and any
                // Value.
                if (actionResponseInfo.IsVariableActionAborted)
                {
                    response = ParameterInputActionResponseCode.UserAborted;
                }
                else if (!actionResponseInfo.IsAborted && actionResponseInfo.Value != null)
                {
                    // Only the type is checked; for example, IsAborted false with an
                    // IParameterViewModel value yields Success, while IsAborted false with a
                    // string value throws.
                    if (actionResponseInfo.Value is IParameterViewModel)
                    {
                        response = ParameterInputActionResponseCode.Success;
                    }
                    else
                    {
                        throw new ArgumentException("Invalid type for IActionResponseInfo.Value... The object of Type Status is expected for this method.",
                            "actionResponseInfo");
                    }
                }

                Velledex.CCS.Common.Actions.ParameterInputActionResponse parameterInputActionResponse = new Velledex.CCS.Common.Actions.ParameterInputActionResponse(response);

                // Start the async action process to the ControlSystem
                parameterInputActionResponseCallback.BeginRespondAction(parameterInputActionResponse, OnBeginInvokeResponseCompleted, asyncResult);
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the caller receives the exception instead of an
                // AsyncResult.
                Logger.Log(new LogEntry(string.Format("An exception occurred while Invoking the ParameterInputActionResponse callback. Exception: {0}\n", ex), System.Diagnostics.TraceEventType.Error));
                throw;
            }

            return asyncResult;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public override void Dispose()
        {
            parameterInputActionResponseCallback = null;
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
                if (iar != null && parameterInputActionResponseCallback != null)
                {
                    status = parameterInputActionResponseCallback.EndRespondAction(iar);

                    // Only a non-null unsuccessful Status is logged; the Status is passed to the
                    // caller either way, even when null.
                    if (status != null && !status.IsSuccessful)
                    {
                        var logEntry = new LogEntry(string.Format("EndRespondAction returned a failed Status. StatusData: {0}\n", status.StatusData), System.Diagnostics.TraceEventType.Error);

                        logEntry.ExtendedProperties.Add("Status", status);

                        Logger.Log(logEntry);
                    }

                    // AsyncState is the AsyncResult<Status> created in BeginInvokeResponse.
                    if (iar.AsyncState != null)
                    {
                        ((AsyncResult<Status>)iar.AsyncState).SetAsCompleted(status, null, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Completing with an error Status here keeps the caller's AsyncResult from staying
                // pending when ending or logging the call fails.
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

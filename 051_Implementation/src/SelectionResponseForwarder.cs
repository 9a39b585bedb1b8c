using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;
using System.Collections.Generic;

/// <summary>
/// Class for SelectionResponseForwarder
/// </summary>
public class SelectionResponseForwarder : ISelectionResponseCallback
{
    /// <summary>
    /// Selection response configuration call back
    /// </summary>
    private readonly ISelectionResponseConfigureCallback selectionResponseConfigureCallback;

    /// <summary>
    /// Used to log messages.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// Used to track whether the response is already sent.
    /// </summary>
    private bool isResponseSent;

    /// <summary>
    /// Used to synchronize the responses.
    /// </summary>
    private readonly object syncObject = new object();

    /// <summary>
    /// Constructor for Selection Response Forwarder
    /// </summary>
    /// <param name="selectionResponseConfigureCallback">selection configuration response call back</param>
    /// <param name="logger">logger</param>
    public SelectionResponseForwarder(ISelectionResponseConfigureCallback selectionResponseConfigureCallback, ILogger logger)
    {
        this.selectionResponseConfigureCallback = selectionResponseConfigureCallback;
        this.logger = logger;
        isResponseSent = false;
    }

    /// <summary>
    /// Initiates the asynchronous operation of Responding to the action request.
    /// </summary>
    /// <param name="actionResponse">The action response.</param>
    /// <param name="callback">The callback function when the asynchronous operation is completed.</param>
    /// <param name="state">The state parameter that is passed back in the callback.</param>
    /// <returns>IAsyncResult object used to query the progress of the asynchronous operation as well as the result and the result's
    /// status when available.</returns>
    public IAsyncResult BeginRespondAction(SelectionResponse actionResponse, AsyncCallback callback, object state)
    {
        // The result object is created before the guard, so the caller's callback and state travel
        // with it as the state of the inner call.
        var asyncResult = new AsyncResult<Status>(callback, state);
        // Only one answer may be in flight. The flag is tested and set under the lock so two
        // concurrent callers cannot both pass.
        lock (this.syncObject)
        {
            if (this.isResponseSent)
            {
                // A second answer while one is pending, or after one has succeeded, is rejected
                // with a Bad status of ResponseAlreadySent.
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.ResponseAlreadySent, StatusType.Bad, false), "Response is already sent once.");
            }

            this.isResponseSent = true;
        }

        try
        {
            this.selectionResponseConfigureCallback.BeginRespondAction(
                new SelectionConfigureResponse(actionResponse.Abort, actionResponse.Index),
                this.OnRespondActionCompleted,
                asyncResult);
        }
        catch (Exception)
        {
            // If starting the call throws synchronously, the flag is cleared so the operator can
            // answer again, and the exception is rethrown to the caller.
            lock (this.syncObject)
            {
                this.isResponseSent = false;
            }

            throw;
        }

        return asyncResult;
    }

    /// <summary>
    /// Completes the asynchronous operation of responding to the action request.
    /// </summary>
    /// <param name="ar">System's IAsyncResult that represents the asynchronous call to the configuration call back.</param>
    private void OnRespondActionCompleted(IAsyncResult ar)
    {
        try
        {
            // The outer result was passed as the state of the inner call, which is how it is
            // recovered here.
            var asyncResult = (AsyncResult<Status>)ar.AsyncState;
            Status result;

            try
            {
                result = this.selectionResponseConfigureCallback.EndRespondAction(ar);
            }
            catch (Exception e)
            {
                // A failed EndRespondAction is turned into a Bad Unspecified status and logged, so
                // the caller still gets its request completed.
                result = new Status(StatusCodes.InformationModelStatus.Unspecified, StatusType.Bad, false);
                LogEntry entry = new LogEntry(string.Format($"Exception occurred while responding action to configuration call back"), new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                this.logger.Log(entry);
            }

            // Only a successful answer keeps the flag set. Any failure allows a retry.
            if (!result.IsSuccessful)
            {
                lock (this.syncObject)
                {
                    this.isResponseSent = false;
                }
            }

            // The request is completed with whatever status was produced, successful or not.
            asyncResult.SetAsCompleted(result, null, false);
        }
        catch (Exception e)
        {
            // This is a final guard so that nothing thrown on the configuration layer's completion
            // path escapes the callback.
            LogEntry entry = new LogEntry("Unhandled exception occurred while responding action to configuration call back", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            entry.ExtendedProperties.Add("Exception", e);
            this.logger.Log(entry);
        }
    }

    /// <summary>
    /// Returns status of the end respond action.
    /// </summary>
    /// <param name="ar">System's IAsyncResult that represents an asynchronous call.</param>
    /// <returns>Returns the Status of the uploaded object.</returns>
    public Status EndRespondAction(IAsyncResult ar)
    {
        return ((AsyncResult<Status>)ar).EndInvoke();
    }
}

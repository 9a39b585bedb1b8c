/*
 * Lets an action be answered locally at most once at a time. It forwards the answer to a
 * configuration callback as an abort flag and a value, and reports the resulting Status through
 * its own async result. A busy flag rejects a second answer while one is pending or has succeeded.
 * A failed attempt, thrown at once or reported later as an unsuccessful status, clears the flag so
 * the answer can be sent again.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class ActionResponder : IInputLocalResponseCallback
{
    private readonly IInputResponseConfigureCallback _InputResponseConfigureCallback;
    private readonly ILogger _Logger;
    /// <summary>
    /// Set when a response is accepted and cleared only on failure; guarded by _SyncObj because
    /// completion can run on another thread.
    /// </summary>
    private bool _Responded;
    private readonly object _SyncObj = new object();

    public ActionResponder (IInputResponseConfigureCallback argInputResponseConfigureCallback, ILogger argLogger)
    {
        _InputResponseConfigureCallback = argInputResponseConfigureCallback;
        _Logger = argLogger;
    }

    public IAsyncResult BeginRespondAction (InputLocalResponse actionResponse, AsyncCallback callback, object state)
    {
        AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
        lock (_SyncObj)
        {
            // The test and the set happen under one lock, so of two concurrent callers only one
            // passes and the other gets the StatusException.
            if (_Responded)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.PduInternalActivationFailed, StatusType.Fatal, false), "Response is already sent once.");
            }
            _Responded = true;
        }

        try
        {
            // The lock is not held across this external call. asyncResult travels as the state
            // object, and the handler recovers it from AsyncState.
            _InputResponseConfigureCallback.BeginRespondAction(new InputConfigureResponse(actionResponse.Abort, actionResponse.Value), InputResponseConfigurationHandling, asyncResult);
        }
        catch (Exception)
        {
            // A synchronous failure reopens the responder so the caller may retry, then rethrows
            // the original exception.
            lock (_SyncObj)
            {
                _Responded = false;
            }
            throw;
        }

        return asyncResult;
    }

    public Status EndRespondAction (IAsyncResult ar)
    {
        // Accepts only the result returned by BeginRespondAction; any other IAsyncResult fails the
        // cast.
        return ((AsyncResult<Status>)ar).EndInvoke();
    }

    private void InputResponseConfigurationHandling (IAsyncResult ar)
    {
        try
        {
            Status response;
            AsyncResult<Status> asyncResult = (AsyncResult<Status>)ar.AsyncState;
            try
            {
                response = _InputResponseConfigureCallback.EndRespondAction(ar);
            }
            catch (Exception ex)
            {
                // A failure to end the forwarded call becomes a fatal Unknown status, so the
                // caller still gets a completion instead of an exception.
                response = new Status(StatusCodes.InformationModelStatus.Unknown, StatusType.Fatal, false);
                LogEntry entry = new LogEntry(string.Format("Exception occurred while responding action to configuration call back"), new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                _Logger.Log(entry);
            }

            // Any unsuccessful status, including the one built above, allows another response
            // attempt.
            if (!response.IsSuccessful)
            {
                lock(_SyncObj)
                {
                    _Responded = false;
                }
            }

            asyncResult.SetAsCompleted(response, null, false);
        }
        catch (Exception ex)
        {
            // Exceptions reaching here are only logged, never rethrown on the callback thread.
            LogEntry entry = new LogEntry("Unhandled exception occurred while responding action to configuration call back", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            entry.ExtendedProperties.Add("Exception", ex);
            _Logger.Log(entry);
        }
    }
}

/*
 * Invoke resolves the action manager responsible for the specifier's ActionId and starts
 * BeginInvokeAction on it, passing AbortActionCallBack as the callback and the manager itself as
 * the async state. When the operation finishes, the callback reads that state back to call
 * EndInvokeAction and builds an AbortActionResult from the returned action id and status. If
 * either step throws, the exception is logged and replaced by a status: the exception's own status
 * for StatusException, or an InternalError with Retry for anything else. Each path that sets
 * Result then calls RaiseCompleted, so Finished subscribers can read it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// This class represents abort action activity which is used to abort an action
/// in the context of an activity. It is specific to AbortAction operation.
/// </summary>
public class AbortActionActivity : ActivityBase
{
    private readonly ILogger _logger;
    private readonly IActionManagerResolver _resolver;

    private AbortActionSpecifier _specifier;

    /// <summary>
    /// Sets its member variables with the passed in parameters.
    /// </summary>
    /// <param name="specifier">The abort action specifier.</param>
    /// <param name="resolver">Reference to the action manager resolver.</param>
    /// <param name="asyncResult">IAsyncResult instance of the asynchronous operation.</param>
    /// <param name="logger">Reference to logger.</param>
    public AbortActionActivity(AbortActionSpecifier specifier, IActionManagerResolver resolver, IAsyncResult asyncResult, ILogger logger) 
        : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        Specifier = specifier;
        _logger = logger;
        _resolver = resolver;
    }

    private AbortActionSpecifier Specifier { get => _specifier; set => _specifier = value; }

    /// <summary>
    /// Runs the activity asynchronously.
    /// </summary>
    public override void Invoke()
    {
        try
        {

            IActionManager actionManager = _resolver.ResolveForAction(Specifier.ActionId);
            // The fourth argument becomes AsyncState, and AbortActionCallBack casts it back to
            // IActionManager, so it must stay the same manager that began the call.
            actionManager.BeginInvokeAction(
                Specifier.ActionId,
                Specifier.CallContext,
                AbortActionCallBack,
                actionManager);
        }
        catch (StatusException exception)
        {
            // No holder exists on this path, so the action id is null; this path sets the result
            // itself, so it must raise completion too.
            Result = new AbortActionResult(Target, null, exception.Status);
            LogEntry logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.",
                new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
            RaiseCompleted();
        }
        catch (Exception exception)
        {
            // Any non-status failure, such as the resolver or manager throwing, is reported as a
            // retryable internal error.
            Result = new AbortActionResult(Target, null, new Status(StatusCodes.InformationModelStatus.InternalError, StatusType.Retry, false));
            LogEntry logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for abort action activity.",
                new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
            RaiseCompleted();
        }
    }

    /// <summary>
    /// Callback for abort action.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    private void AbortActionCallBack(IAsyncResult asyncResult)
    {
        // Starting with an empty holder lets the final result call GetActionId even when
        // EndInvokeAction throws before assigning data.
        ActionStatusHolder data = new ActionStatusHolder();
        Status status;

        try
        {
            data = ((IActionManager)asyncResult.AsyncState).EndInvokeAction(asyncResult);
            // If GetStatus throws, data still holds the returned holder, so its action id is kept
            // in the result.
            status = data.GetStatus();
        }
        catch (StatusException exception)
        {
            // The exception's status is reported unchanged, while data may still be the empty
            // holder.
            status = exception.Status;
            LogEntry logEntry = new LogEntry("AbortActionCallBack() ended unsuccessfully with statusException.",
                new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }
        catch (Exception exception)
        {
            status = new Status(StatusCodes.InformationModelStatus.InternalError, StatusType.Retry, false);
            LogEntry logEntry = new LogEntry("Unhandled exception occurred while executing AbortActionCallBack() for abort action activity.",
                new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }

        // Each branch above assigns status, so this runs on success and failure alike and always
        // ends the activity with a result.
        Result = new AbortActionResult(Target, data.GetActionId(), status);
        RaiseCompleted();
    }
}

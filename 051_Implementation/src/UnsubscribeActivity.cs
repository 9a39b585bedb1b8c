/*
 * Runs an unsubscribe request as an asynchronous activity. Invoke asks the subscription manager to
 * start deleting the subscription named by the specifier, and SubscribeCallBack finishes that
 * call. Each path ends by setting Result to an UnsubscribeResult for Target and then calling
 * RaiseCompleted. Failures are logged and turned into a status: a StatusException supplies its own
 * status, and any other exception becomes an InformationModelStatus.Unknown status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class UnsubscribeActivity : ActivityBase
{
    private readonly ILogger _logger;
    private UnsubscribeSpecifier _specifier;
    private readonly ISubscriptionManager _subscriptionManager;

    private UnsubscribeSpecifier Specifier { get => _specifier; set => _specifier = value; }

    public UnsubscribeActivity(UnsubscribeSpecifier specifier, ISubscriptionManager subscriptionManager, IAsyncResult asyncResult, ILogger logger)
        : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        Specifier = specifier;
        _logger = logger;
        _subscriptionManager = subscriptionManager;
    }

    public override void Invoke()
    {
        try
        {
            // Passes SubscribeCallBack as the completion callback and this activity as the state
            // object. Completion is then reported from the callback, not from here.
            _subscriptionManager.BeginDeleteSubscription(Specifier.SubscriptionId, Specifier.CallContext, SubscribeCallBack, this);
        }
        catch (StatusException ex)
        {
            // If the begin call throws, completion is raised here, from Invoke itself. This means
            // Result must be set first, because RaiseCompleted follows.
            Result = new UnsubscribeResult(Target, ex.Status);
            LogEntry statusException = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            statusException.ExtendedProperties.Add("Activity", this);
            statusException.ExtendedProperties.Add("Exception", ex);
            _logger.Log(statusException);
            RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Non-status exceptions lose their detail in the result. The exception is kept only in
            // the log entry.
            Result = new UnsubscribeResult(Target, new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.Unknown, StatusType.Unknown, false));
            LogEntry unhandedException = new LogEntry("Unhandled exception occurred while executing RunAsync() for unsubscribe activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            unhandedException.ExtendedProperties.Add("Activity", this);
            unhandedException.ExtendedProperties.Add("Exception", ex);
            _logger.Log(unhandedException);
            RaiseCompleted();
        }
    }

    /// <summary>
    /// Completion callback for BeginDeleteSubscription. It passes the same async result to
    /// EndDeleteSubscription to obtain the final status.
    /// </summary>
    private void SubscribeCallBack(IAsyncResult asyncResult)
    {
        Status status;
        try
        {
            status = _subscriptionManager.EndDeleteSubscription(asyncResult);
        }
        catch (StatusException ex)
        {
            status = ex.Status;
            LogEntry statusException = new LogEntry("SubscribeCallBack() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            statusException.ExtendedProperties.Add("Activity", this);
            statusException.ExtendedProperties.Add("Exception", ex);
            _logger.Log(statusException);
        }
        catch (Exception ex)
        {
            status = new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.Unknown, StatusType.Unknown, false);
            LogEntry unhandedException = new LogEntry("Unhandled exception occurred while executing SubscribeCallBack() for subscribe activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            unhandedException.ExtendedProperties.Add("Activity", this);
            unhandedException.ExtendedProperties.Add("Exception", ex);
            _logger.Log(unhandedException);
        }

        // Reached after success or after either catch, so Result always holds a status when
        // RaiseCompleted fires.
        Result = new UnsubscribeResult(Target, status);
        RaiseCompleted();
    }
}

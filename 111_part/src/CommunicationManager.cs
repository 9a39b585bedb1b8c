/*
 * Exposes device communication as Begin/End pairs for cancel, send and identify requests. Each
 * Begin method wraps the caller's callback and state in a typed AsyncResult, queues a thread-pool
 * work item that carries this result together with the request specifier, and returns the result
 * at once. The worker hands both to the HSI manager, which takes over completing the result. If
 * that hand-off throws, the worker logs the exception and completes the result itself with an
 * error status. Each End method casts back to the matching AsyncResult type and returns what
 * EndInvoke yields, and host connection changes from the HSI manager are re-raised through this
 * class's own event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.Validator.Interfaces;

namespace Velledex.CCS.Communication.Implementation;

/// <summary>
///     Allows the application to communicate with field devices.
/// </summary>
public class CommunicationManager : ICommunicationManager
{
    /// <summary>
    /// Only the send path uses the validator; cancel and identify requests are queued without
    /// validation.
    /// </summary>
    private readonly RequestValidator validator;
    private readonly IHsiManager hsiManager;
    private readonly ILogger eventLogger;

    /// <summary>
    ///     Raised when the connection state of a host changes.
    /// </summary>
    public event Action<string, bool> HostConnectionEvent;

    /// <summary>
    ///     Initializes a new instance of the <see cref="CommunicationManager" /> class.
    /// </summary>
    public CommunicationManager(
        RequestValidator validator,
        IHsiManager hsiManager,
        ILogger eventLogger)
    {
        if (validator is null)
        {
            throw new ArgumentNullException(nameof(validator));
        }

        if (hsiManager is null)
        {
            throw new ArgumentNullException(nameof(hsiManager));
        }

        if (eventLogger is null)
        {
            throw new ArgumentNullException(nameof(eventLogger));
        }

        this.validator = validator;
        this.hsiManager = hsiManager;
        this.eventLogger = eventLogger;
        // Subscribing here makes connection changes reported by the HSI manager reach this class's
        // HostConnectionEvent; it happens once per instance, after all three dependencies have
        // been checked.
        this.hsiManager.HostConnectionEvent += this.OnHsiManagerHsiConnectionEvent;
    }

    void OnHsiManagerHsiConnectionEvent(string deviceName, bool connected)
    {
        // With no subscribers the notification is simply dropped.
        if (HostConnectionEvent != null)
        {
            HostConnectionEvent(deviceName, connected);
        }
    }

    /// <summary>
    /// This method checks no argument itself, so a null specifier is carried to the worker, and any
    /// exception from the hand-off is then reported through the returned result rather than thrown
    /// here.
    /// </summary>
    public IAsyncResult BeginCancelRequest(CancelRequestSpecifier specifier, AsyncCallback callback, object state)
    {
        AsyncResult<CancelRequestResult> cancelRequestAsyncResult = new AsyncResult<CancelRequestResult>(callback, state);

        // The state object pairs the specifier with the result so the worker, running later on a
        // pool thread, can reach both; this method returns before that work starts.
        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolCallbackCancelRequest), new CancelRequestState(specifier, cancelRequestAsyncResult));

        return cancelRequestAsyncResult;
    }

    /// <summary>
    ///     ThreadPool callback to handle beginning a CancelRequest request.
    /// </summary>
    /// <param name="asyncStateObject">An instance of CancelRequestState containing cancel request asynchronous information.</param>
    void ThreadPoolCallbackCancelRequest(object asyncStateObject)
    {
        CancelRequestState asyncState = (CancelRequestState)asyncStateObject;
        AsyncResult<CancelRequestResult> asyncResult = asyncState.Result;
        try
        {
            // On success nothing here completes asyncResult: it is passed on, and completion is
            // left to the code it is handed to.
            this.hsiManager.QueueHsiCancelRequest(asyncState.Specifier, asyncState.Result);
        }
        catch (StatusException ex)
        {
            // A StatusException already carries a status, so the result reports that status
            // unchanged.
            CancelRequestResult result = new CancelRequestResult(ex.Status);

            LogEntry logEntry = new LogEntry("QueueCancelRequest() ended unsuccessfully with StatusException.", new List<string>(new[] { "General", "Communication Subsystem" }), null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.eventLogger.Log(logEntry);
            // Completing the result here is how the failure reaches the caller, since nothing was
            // queued that could complete it.
            asyncResult.SetAsCompleted(result, null, false);
        }
        catch (Exception ex)
        {
            // Any other exception maps to the generic UnexpectedError status, and the original
            // exception is kept only in the log entry.
            CancelRequestResult result = new CancelRequestResult(new Status(StatusCodes.CommunicationManagerStatus.UnexpectedError, StatusType.Error, false));

            LogEntry logEntry = new LogEntry("QueueCancelRequest() ended unsuccessfully with unhandleded exception.", new List<string>(new[] { "General", "Communication Subsystem" }), null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Status", result.Status);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.eventLogger.Log(logEntry);
            asyncResult.SetAsCompleted(result, null, false);
        }
    }

    public CancelRequestResult EndCancelRequest(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException(nameof(asyncResult));
        }

        // The cast ties this method to results created by BeginCancelRequest; an IAsyncResult from
        // another Begin method throws InvalidCastException here.
        return ((AsyncResult<CancelRequestResult>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Unlike BeginCancelRequest, both the specifier and the callback are checked up front, so
    /// these errors are thrown synchronously to the caller rather than reported through the result.
    /// </summary>
    public IAsyncResult BeginSendRequest(SpecifierBase sendSpec, AsyncCallback callback, object state)
    {
        if (sendSpec == null)
        {
            throw new ArgumentNullException(nameof(sendSpec));
        }

        if (callback == null)
        {
            throw new ArgumentNullException(nameof(callback));
        }

        AsyncResult<SendRequestResult> sendRequestAsyncResult = new AsyncResult<SendRequestResult>(callback, state);

        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolCallbackSendRequest), new SendRequestOperation(sendSpec, sendRequestAsyncResult));

        return sendRequestAsyncResult;
    }

    /// <summary>
    ///     ThreadPool callback to handle beginning a SendRequest request.
    /// </summary>
    /// <param name="asyncStateObject">An instance of SendRequestOperation containing send request asynchronous information.</param>
    void ThreadPoolCallbackSendRequest(object asyncStateObject)
    {
        SendRequestOperation asyncState = (SendRequestOperation)asyncStateObject;
        AsyncResult<SendRequestResult> asyncResult = asyncState.GetPendingResult();
        try
        {
            // Validation runs on the pool thread before queuing; if it throws, the request never
            // reaches the HSI manager and the catch blocks below complete the result with the
            // failure.
            this.validator.ValidateRequest(asyncState.GetBaseSpecifier());
            this.hsiManager.QueueHsiSendRequest(asyncState.GetBaseSpecifier(), asyncState.GetPendingResult());
        }
        catch (StatusException ex)
        {
            // The failure result still names the device from the specifier, so the caller can tell
            // which device the request was meant for.
            SendRequestResult result = new SendRequestResult(
                asyncState.GetBaseSpecifier().Device,
                ex.Status,
                null);

            LogEntry logEntry = new LogEntry("QueueSendRequest() ended unsuccessfully with StatusException.", new List<string>(new[] { "General", "Communication Subsystem" }), null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.eventLogger.Log(logEntry);
            asyncResult.SetAsCompleted(result, null, false);
        }
        catch (Exception ex)
        {
            // Here the UnexpectedError code is passed directly rather than wrapped in a Status, as
            // the cancel and identify paths do.
            SendRequestResult result = new SendRequestResult(asyncState.GetBaseSpecifier().Device, StatusCodes.CommunicationManagerStatus.UnexpectedError, null);

            LogEntry logEntry = new LogEntry("QueueSendRequest() ended unsuccessfully with unhandleded exception.", new List<string>(new[] { "General", "Communication Subsystem" }), null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Status", result.Status);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.eventLogger.Log(logEntry);
            asyncResult.SetAsCompleted(result, null, false);
        }
    }

    public SendRequestResult EndSendRequest(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException(nameof(asyncResult));
        }

        // The same cast rule as in EndCancelRequest applies: only results from BeginSendRequest
        // are accepted.
        return ((AsyncResult<SendRequestResult>)asyncResult).EndInvoke();
    }

    public IAsyncResult BeginIdentifyDevice(IdentifyDeviceSpecifier identifyDeviceSpecifier, AsyncCallback callback, object state)
    {
        if (identifyDeviceSpecifier == null)
        {
            throw new ArgumentNullException(nameof(identifyDeviceSpecifier));
        }

        if (callback == null)
        {
            throw new ArgumentNullException(nameof(callback));
        }

        AsyncResult<IdentifyDeviceResult> identifyDeviceAsyncResult = new AsyncResult<IdentifyDeviceResult>(callback, state);

        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolCallbackIdentifyDevice), new IdentifyDeviceOperation(identifyDeviceSpecifier, identifyDeviceAsyncResult));

        return identifyDeviceAsyncResult;
    }

    /// <summary>
    ///     ThreadPool callback to handle beginning a IdentifyDevice request.
    /// </summary>
    /// <param name="asyncStateObject">An instance of IdentifyDeviceOperation containing identify device asynchronous information.</param>
    void ThreadPoolCallbackIdentifyDevice(object asyncStateObject)
    {
        IdentifyDeviceOperation asyncState = (IdentifyDeviceOperation)asyncStateObject;
        AsyncResult<IdentifyDeviceResult> asyncResult = asyncState.GetPendingResult();
        try
        {
            this.hsiManager.QueueHsiIdentifyDevice(asyncState.GetSpecifier(), asyncState.GetPendingResult());
        }
        catch (StatusException ex)
        {
            // The first constructor argument is left null on failure, so only the status carries
            // information.
            IdentifyDeviceResult result = new IdentifyDeviceResult(null, ex.Status);

            LogEntry logEntry = new LogEntry("QueueIdentifyDevice() ended unsuccessfully with StatusException.", new List<string>(new[] { "General", "Communication Subsystem" }), null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.eventLogger.Log(logEntry);
            asyncResult.SetAsCompleted(result, null, false);
        }
        catch (Exception ex)
        {
            IdentifyDeviceResult result = new IdentifyDeviceResult(null, new Status(StatusCodes.CommunicationManagerStatus.UnexpectedError, StatusType.Error, false));

            LogEntry logEntry = new LogEntry("QueueIdentifyDevice() ended unsuccessfully with unhandleded exception.", new List<string>(new[] { "General", "Communication Subsystem" }), null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Status", result.Status);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.eventLogger.Log(logEntry);
            asyncResult.SetAsCompleted(result, null, false);
        }
    }

    public IdentifyDeviceResult EndIdentifyDevice(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException(nameof(asyncResult));
        }

        // Only results from BeginIdentifyDevice are accepted; any other result fails the cast.
        return ((AsyncResult<IdentifyDeviceResult>)asyncResult).EndInvoke();
    }
}

/*
 * Connects callers to the communication, locking, attribute and scan layers for raw send requests,
 * builtin send and command calls, and device scans. A raw send finishes in two steps: the
 * communication callback queues a work item, and that work item ends the request on a pool thread
 * and completes the caller's async result. Failures are turned into a result that carries a
 * status. BeginScanDevice first filters the reference ids by validity, then hands them to the scan
 * controller; any exception is turned into an already completed error result. The builtin methods
 * call each begin method and its end method back to back.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class OnlineDataSource : IOnlineDataSource
{
    /// <summary>
    /// Returns null, rather than throwing, when ar is not an AsyncResult&lt;SendRequestResult&gt;;
    /// EndScanDevice throws InvalidArgument in the same case.
    /// </summary>
    public SendRequestResult EndSendSourceRawRequest(IAsyncResult ar)
    {
        var asyncResult = ar as AsyncResult<SendRequestResult>;

        // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
        if (asyncResult != null)
        {
            return asyncResult.EndInvoke();
        }

        return null;
    }

    /// <summary>
    /// The AsyncState must be a Tuple of the caller's async result and its CallContext, or the cast
    /// throws. The context from Item2 goes into the work item, and ar itself becomes the state for
    /// CompleteSendSourceRawRequest, so the communication result is ended on a pool thread.
    /// </summary>
    private void QueueSendSourceRawCallback(IAsyncResult ar)
    {
        var requestState = (Tuple<AsyncResult<SendRequestResult>, CallContext>)ar.AsyncState;
        var workItemContext = new WorkItemContext(this.WorkspaceDirector.View.SystemId, requestState.Item2, this.CompleteSendSourceRawRequest, ar, "SendSourceRawRequstCallback");
        this.threadPool.QueueUserWorkItem(workItemContext);
    }

    private void CompleteSendSourceRawRequest(object state)
    {
        // The state is the communication-layer IAsyncResult queued by QueueSendSourceRawCallback.
        // The caller's own async result is recovered from its tuple.
        var ar = (IAsyncResult)state;
        var asyncResult = ((Tuple<AsyncResult<SendRequestResult>, CallContext>)ar.AsyncState).Item1;
        var systemId = this.WorkspaceDirector.View.SystemId;
        SendRequestResult result = null;

        try
        {
            result = this.CommunicationManager.EndSendRequest(ar);
        }
        catch (ObjectDisposedException)
        {
            var configStatus = new ConfigurationStatus(ConfigurationStatusCode.UnexpectedError);
            result = new SendRequestResult(systemId, configStatus, null);
        }
        catch (StatusException e)
        {
            var logEntry = new LogEntry("Unable get result from CommunicationManager.", System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            if (this.Logger.ShouldLog(logEntry))
            {
                this.Logger.Log(logEntry);
            }

            result = new SendRequestResult(systemId, e.Status, null);
        }
        catch (Exception e)
        {
            var logEntry = new LogEntry("Unable get result from CommunicationManager", System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            if (this.Logger.ShouldLog(logEntry))
            {
                this.Logger.Log(logEntry);
            }

            var configStatus = new ConfigurationStatus(ConfigurationStatusCode.UnexpectedError);
            result = new SendRequestResult(systemId, configStatus, null);
        }
        finally
        {
            // Runs whether or not EndSendRequest threw. The caller's async result is completed
            // with either the real result or the error result built in a catch block.
            asyncResult.SetAsCompleted(result, null, true);
        }
    }

    public ConfigurationBuiltinArgumentReturnValues SendBuiltin(CallHandleContext context, SendRequestPayload requestPayload, out SendCommRequestSourceValueResult sendCommRequestResult)
    {
        // EndSendSourceRequest follows straight after the begin call, so this method does not
        // return before the request has finished.
        var asyncResult = this.BeginSendSourceRequest(requestPayload, context, AsyncCallbacks.Instance.OnSendSourceRequestComplete, null);
        sendCommRequestResult = this.EndSendSourceRequest(asyncResult);

        // StatusData is type-checked before the cast because it can hold statuses of other types.
        // Cancel is checked before IsSuccessful, so a cancelled request returns Cancel and not
        // Failure.
        if (sendCommRequestResult.Status.StatusData is CommonStatus)
        {
            if ((CommonStatus)sendCommRequestResult.Status.StatusData == CommonStatus.Canceled)
            {
                return ConfigurationBuiltinArgumentReturnValues.Cancel;
            }
        }

        if (!sendCommRequestResult.Status.IsSuccessful)
        {
            return ConfigurationBuiltinArgumentReturnValues.Failure;
        }

        // A successful status is not enough. For example, a successful reply with zero parameter
        // values returns Failure, and one with a single value returns Success.
        if (sendCommRequestResult.ReplyParameterSourceValues.Any())
        {
            return ConfigurationBuiltinArgumentReturnValues.Success;
        }

        return ConfigurationBuiltinArgumentReturnValues.Failure;
    }

    public ConfigurationBuiltinArgumentReturnValues SendCommandBuiltin(CallHandleContext context, uint commandItemId, out int responseCode)
    {
        var asyncResult = this.BeginSendCommand(commandItemId, context, AsyncCallbacks.Instance.OnSendCommandComplete, null);
        var result = this.EndSendCommand(asyncResult);
        // responseCode is set from Sequence2 even when the status failed, so the out value is
        // always assigned before either return.
        responseCode = (int)result.Sequence2;
        if (result.Status.IsSuccessful)
        {
            return ConfigurationBuiltinArgumentReturnValues.Success;
        }

        return ConfigurationBuiltinArgumentReturnValues.Failure;
    }

    private void ForwardIdedValues(IEnumerable<IdentifiedValue> validationResults, SystemId systemId, CallHandleContext context)
    {
        this.NotifyChangedValues(systemId, validationResults, context);
    }

    public Status LockCommunication(SystemId systemId, CallHandleContext context)
    {
        // The lock is keyed by the system id together with the inner context. UnlockCommunication
        // builds its specifier from the same two values.
        var lockingManagerSpecifier = new LockingManagerSpecifier(systemId, context.Context);
        return this.LockingManager.Lock(lockingManagerSpecifier).Status;
    }

    public Status UnlockCommunication(SystemId systemId, CallHandleContext context)
    {
        var lockingManagerSpecifier = new LockingManagerSpecifier(systemId, context.Context);
        return this.LockingManager.UnLock(lockingManagerSpecifier).Status;
    }

    private bool ReadValidity(IdedValueItemReferenceIdentifier id, CallHandleContext context)
    {
        var attributesList = new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Validity) };
        var attributesSpecifier = new EddAttributesSpecifier((DdItemReferenceIdentifier)id, attributesList, context);
        // Only the first resolver and its first result are used. First throws if either sequence
        // is empty.
        var attributeResult = this.attributeResolverLocator.GetAttributeResolvers(attributesSpecifier).First().AttributeResolver.GetAttributes(attributesSpecifier, context).First();

        if (!attributeResult.Status.IsSuccessful)
        {
            // A failed lookup is wrapped in UnableToGetAttributeValue, with the resolver's status
            // as the inner status. When BeginScanDevice is the caller, this exception ends up in
            // its StatusException handler.
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.UnableToGetAttributeValue, attributeResult.Status), $"Failed getting validity of parameter with ref id {id}.");
        }

        return (bool)attributeResult.Value;
    }

    /// <summary>
    /// The return value says whether the id is kept, and valid says where it goes. Ids with a
    /// definition are kept as valid without any read. Local variables, class-defined items and
    /// items for which CanReadItem is true are dropped. Only the remaining ids have their Validity
    /// attribute read.
    /// </summary>
    private bool TryResolveValidity(IdedValueItemReferenceIdentifier id, CallHandleContext context, out bool valid)
    {
        valid = false;
        if (this.HasDefinition(id))
        {
            valid = true;
            return true;
        }

        if (this.IsLocalVariable(id, context))
        {
            return false;
        }

        if (this.IsClassDefined(id, context))
        {
            return false;
        }

        if (this.CanReadItem((DdItemReferenceIdentifier)id, context))
        {
            return false;
        }

        valid = this.ReadValidity(id, context);
        return true;
    }

    /// <summary>
    /// Valid ids are inserted at the front and invalid ones appended, so valid ids come first but
    /// in reverse input order. For example, A valid, B invalid, C valid: [A], then [A,B], then
    /// [C,A,B].
    /// </summary>
    private IEnumerable<IdedValueItemReferenceIdentifier> FilterReferenceIdentifiers(IEnumerable<IdedValueItemReferenceIdentifier> ids, CallHandleContext context)
    {
        var finalItems = new List<IdedValueItemReferenceIdentifier>();
        foreach (var id in ids)
        {
            bool valid;
            if (!this.TryResolveValidity(id, context, out valid))
            {
                continue;
            }

            if (!valid)
            {
                finalItems.Add(id);
                continue;
            }

            finalItems.Insert(0, id);
        }

        return finalItems;
    }

    public ScanDeviceSourceValueResult EndScanDevice(IAsyncResult asyncResult)
    {
        // A null argument throws ArgumentNullException. A result of the wrong type throws a
        // StatusException with InvalidArgument.
        if (asyncResult == null)
        {
            throw new ArgumentNullException("asyncResult");
        }

        // ReSharper disable once SuspiciousTypeConversion.Global
        var scanAsyncResult = asyncResult as AsyncResult<ScanDeviceSourceValueResult>;
        if (!(asyncResult is AsyncResult<ScanDeviceSourceValueResult>))
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidArgument));
        }

        return scanAsyncResult.EndInvoke();
    }

    /// <summary>
    /// Filtering runs on the caller's thread before the scan starts, so a failed validity read is
    /// handled by the catch blocks below. On success the scan controller receives asyncResult to
    /// complete later.
    /// </summary>
    public IAsyncResult BeginScanDevice(ScanDeviceSpecifier specifier, CallHandleContext context, SystemId systemId, IEnumerable<IdedValueItemReferenceIdentifier> fullScanRefIds, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<ScanDeviceSourceValueResult>(callback, state);
        try
        {
            var validationResults = this.FilterReferenceIdentifiers(fullScanRefIds, context);
            this.scanController.ScanSourceValuesAsync(validationResults, systemId, context, asyncResult);
            return asyncResult;
        }
        catch (StatusException statusException)
        {
            // Each catch block completes asyncResult before returning it, so EndScanDevice gets an
            // error result instead of an exception. Only the ObjectDisposedException case skips
            // logging.
            var logEntry = new LogEntry("Status exception caught", System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", statusException);
            if (this.Logger.ShouldLog(logEntry))
            {
                this.Logger.Log(logEntry);
            }

            var sourceValueResult = new ScanDeviceSourceValueResult(statusException.Status, null);
            asyncResult.SetAsCompleted(sourceValueResult, null, true);
            return asyncResult;
        }
        catch (ObjectDisposedException)
        {
            var sourceValueResult = new ScanDeviceSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.UnexpectedError), null);
            asyncResult.SetAsCompleted(sourceValueResult, null, true);
            return asyncResult;
        }
        catch (Exception e)
        {
            var logEntry = new LogEntry("Unable to scan device", System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            if (this.Logger.ShouldLog(logEntry))
            {
                this.Logger.Log(logEntry);
            }

            var sourceValueResult = new ScanDeviceSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.UnexpectedError), null);
            asyncResult.SetAsCompleted(sourceValueResult, null, true);
            return asyncResult;
        }
    }

    private void InvokeCompletionCallback()
    {
        // The check lets this be called when no completion callback has been set.
        if (this.completionCallback != null)
        {
            this.completionCallback();
        }
    }

    public GetScanDeviceProgressResult GetScanDeviceProgress()
    {
        // The controller's progress is wrapped in a newly built default status; no failure status
        // is produced here.
        return new GetScanDeviceProgressResult(new ConfigurationStatus(), this.scanController.GetScanDeviceProgress());
    }

    public void Dispose()
    {
        // Detaches the handler so the clear-config-change-flag service no longer calls into this
        // instance.
        this.clearConfigChangeFlagService.NotifyClearConfigChangeFlagRequested -= this.OnClearConfigChangeFlagRequested;
    }

    /// <summary>
    /// The body is empty, so the call has no effect on this instance.
    /// </summary>
    public void Invalidate(CallHandleContext context) { }
}

/*
 * Finishes asynchronous send requests for the online data source. Two callbacks run when the
 * communication manager completes a send, and each only queues a thread-pool work item tagged with
 * the system id and the caller's CallContext. ProcessSendRequest then ends the send and parses the
 * response into per-reference values, stores them locally and raises change notifications. The
 * async state is a tuple holding the request, the AsyncResult to complete and the call context,
 * and every method here casts it to that shape, so the sender must build it in that order.
 * ProcessSendRequest completes the caller's AsyncResult in its finally block, whichever path the
 * try takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Fdi.Core;

public partial class OnlineDataSource
{
    /// <summary>
    /// Queues the source-value callback instead of doing the work, so the communication manager's
    /// completion thread is freed at once; the same IAsyncResult travels on as the work item's
    /// state for ProcessSendRequest.
    /// </summary>
    private void QueueSendSourceValueCallback(IAsyncResult asynchResult)
    {
        var asynchState = (Tuple<AsyncRefIdPair, AsyncResult<SendCommRequestSourceValueResult>, CallContext>) asynchResult.AsyncState;
        var callbackWorkItemContext = new WorkItemContext(WorkspaceDirector.View.SystemId, asynchState.Item3, ProcessSendRequest, asynchResult, "SendCommRequestSourceValueCallback");
        threadPool.QueueUserWorkItem(callbackWorkItemContext);
    }

    /// <summary>
    /// Same queuing as above for sends whose result is a StatusSnapshot, handed to
    /// CompleteSendRequest instead.
    /// </summary>
    private void QueueSendWithResponseCallback(IAsyncResult asynchResult)
    {
        var asynchState = (Tuple<AsyncRefIdPair, AsyncResult<StatusSnapshot>, CallContext>)asynchResult.AsyncState;
        var callbackWorkItemContext = new WorkItemContext(WorkspaceDirector.View.SystemId, asynchState.Item3, CompleteSendRequest, asynchResult, "SendCommRequestWithResponseCodeCallback");
        threadPool.QueueUserWorkItem(callbackWorkItemContext);
    }

    private void ProcessSendRequest(object state)
    {
        var callContextHolder = new CallContextHolder();
        var asynchResult = (IAsyncResult)state;
        var asynchState = (Tuple<AsyncRefIdPair, AsyncResult<SendCommRequestSourceValueResult>, CallContext>) asynchResult.AsyncState;
        var requestParameter = asynchState.Item1;
        var parameter = asynchState.Item2;
        var systemId = WorkspaceDirector.View.SystemId;
        // DataEx and Write requests count as built-in write commands; the flag later decides
        // whether OnNotifyValueWritten fires in addition to OnNotifyValueChanged.
        var isBuiltinSendWriteCmd = ((OperationRequest)requestParameter).Operation == RequestOperation.DataEx
            || ((OperationRequest)requestParameter).Operation == RequestOperation.Write;

        var valueChangedEvent = new ValueChangedEventArgs(systemId, isBuiltinSendWriteCmd);
        var refIdList = new List<IdedValueItemReferenceIdentifier>();
        callContextHolder.CallContext = ((OperationRequest)requestParameter).CallContext;

        // Starts as InvalidContext, so any path that leaves without assigning a new result still
        // completes the caller with a failure status.
        var result = new SendCommRequestSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.InvalidContext), null, null);
        try
        {
            var responseState = new ResponseState();
            responseState.Holder = callContextHolder;
            // References are collected before EndSendRequest so the failure branches and catch
            // blocks can report one change per requested reference even when ending the send
            // throws.
            refIdList = requestParameter.GetReferences().ToList();
            responseState.SendResult = CommunicationManager.EndSendRequest(asynchResult);

            // A failed send gives each requested reference a change built from the send result,
            // and the caller gets that failed status with no values; the return still runs the
            // finally block.
            if (!responseState.SendResult.Status.IsSuccessful)
            {
                valueChangedEvent.ValueList.AddRange(refIdList.Select(responseState.BuildValueChangeFromSendResult));
                result = new SendCommRequestSourceValueResult(responseState.SendResult.Status, null, null);
                return;
            }

            var parseState = new ParseState();
            parseState.Holder = responseState;
            parseState.Quality = Translator.ParseResponseQuality(requestParameter, responseState.SendResult.Response, out var agReferenceIdentifierList, out _);

            // A null list means the response could not be mapped to references, so values are
            // reported with the parsed quality and the result carries InvalidSendResponse plus the
            // raw response data.
            if (agReferenceIdentifierList == null)
            {
                valueChangedEvent.ValueList.AddRange(refIdList.Select(parseState.BuildValueChangeFromQuality));
                result = new SendCommRequestSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.InvalidSendResponse), null, responseState.SendResult.Response.ResponseData);
                return;
            }

            var commRequestSourceValueResultList = new List<CommRequestSourceValueResult>();

            foreach (var agRefId in agReferenceIdentifierList)
            {
                // Only DdValueItem entries carry values; any other identifier is skipped.
                if (!(agRefId is DdValueItem value))
                    continue;

                try
                {
                    // An item's own error quality wins only when the response-wide quality is
                    // usable. For example, a usable response with one errored item reports that
                    // item's error, while an unusable response quality is applied to every item.
                    var dataQuality = value.Quality.IsError && parseState.Quality.IsUsable ? value.Quality : parseState.Quality;
                    var sourceValue = new SourceValue(value.Value, dataQuality, DateTime.UtcNow);

                    // Each item is stored locally, added to the change event and added to the
                    // result list; a failure on one item is logged and the loop continues, so the
                    // result may hold fewer entries than were parsed.
                    StoreLocalValue(callContextHolder.CallContext, dataQuality, value.ReferenceId, sourceValue);
                    valueChangedEvent.ValueList.Add(
                        new ValueChange(
                            value.ReferenceId,
                            null,
                            "ParameterValue",
                            sourceValue,
                            callContextHolder.CallContext
                        ));

                    commRequestSourceValueResultList.Add(
                        new CommRequestSourceValueResult(
                            (DdItemReferenceIdentifier)value.ReferenceId,
                            new SourceValue(
                                value.Value,
                                dataQuality,
                                DateTime.UtcNow
                            )));
                }
                catch (Exception parseResponseEx)
                {
                    var logEntry = new LogEntry("[DoSendCommRequestSourceValue] Unable process parsed value", System.Diagnostics.TraceEventType.Error);
                    ((IDictionary<string, object>)logEntry.ExtendedProperties).Add("RefId", value.ReferenceId);
                    ((IDictionary<string, object>)logEntry.ExtendedProperties).Add("Exception", parseResponseEx);
                    if (Logger.ShouldLog(logEntry))
                        Logger.Log(logEntry);
                }
            }

            // A default ConfigurationStatus marks success, returned with the collected values and
            // raw response data.
            result = new SendCommRequestSourceValueResult(new ConfigurationStatus(), commRequestSourceValueResultList, responseState.SendResult.Response.ResponseData);
        }
        catch (ObjectDisposedException)
        {
            // Changes collected so far are cleared, so no notifications are raised, and the caller
            // receives InvalidContext.
            valueChangedEvent.ValueList.Clear();
            result = new SendCommRequestSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.InvalidContext), null, null);
        }
        catch (StatusException statusEx)
        {
            var exceptionState = new ExceptionState();
            exceptionState.Holder = callContextHolder;
            exceptionState.StatusException = statusEx;
            var exEntry = new LogEntry("Unable to parse reply.", System.Diagnostics.TraceEventType.Error);
            ((IDictionary<string, object>)exEntry.ExtendedProperties).Add("Exception", exceptionState.StatusException);
            if (Logger.ShouldLog(exEntry))
                Logger.Log(exEntry);
            // The exception's status is used both for each reference's change and as the caller's
            // result status.
            valueChangedEvent.ValueList.AddRange(refIdList.Select(exceptionState.BuildValueChangeFromException));
            result = new SendCommRequestSourceValueResult(exceptionState.StatusException.Status, null, null);
        }
        catch (Exception ex)
        {
            var qualityState = new QualityState();
            qualityState.Holder = callContextHolder;
            var exEntry = new LogEntry("Unable to parse reply", System.Diagnostics.TraceEventType.Error);
            ((IDictionary<string, object>)exEntry.ExtendedProperties).Add("Exception", ex);
            if (Logger.ShouldLog(exEntry))
                Logger.Log(exEntry);
            var configurationStatus = new ConfigurationStatus(ConfigurationStatusCode.InvalidContext);
            // Any other exception marks every requested reference with StatusError quality
            // carrying InvalidContext, and the caller receives the same status.
            qualityState.Quality = new DataQuality(QualityEnum.StatusError, configurationStatus, QualityEnum.ShuttingDown);
            valueChangedEvent.ValueList.AddRange(refIdList.Select(qualityState.BuildValueChangeFromQualityContext));
            result = new SendCommRequestSourceValueResult(configurationStatus, null, null);
        }
        finally
        {
            // Notifications are raised only when there are changes; for write commands the written
            // notification is raised before the changed one.
            if (valueChangedEvent.ValueList.Any())
            {
                if (valueChangedEvent.IsBuiltinSendWriteCmd)
                    OnNotifyValueWritten(valueChangedEvent);

                OnNotifyValueChanged(valueChangedEvent);
            }

            // Completes the caller's AsyncResult once, after notifications, on every path through
            // the try block.
            parameter.SetAsCompleted(result, null, false);
        }
    }
}

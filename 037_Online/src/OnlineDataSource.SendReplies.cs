/*
 * Completes a pending send request once the device's reply arrives. HandleSendReply gets the reply
 * and a device id, looks up that device's pending request state and parses the reply into a value
 * and quality for each reference. On every path through its try block, the finally step hands the
 * outcome to three consumers in a fixed order: the scan controller, the value-changed listeners,
 * and then each waiting result pair. Send failures, parse errors and a disposed communication
 * service become null values with a failure quality instead of exceptions, so waiting callers are
 * still completed.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Text;

public partial class OnlineDataSource : IOnlineDataSource, IDataSource, IDataNotification, IDisposable, IScannable
{
    /// <summary>
    /// Completes each waiting result pair with the result at the same position in results, so both
    /// sequences must be in the same order. Each completion is wrapped separately, so one failing
    /// pair is logged and the loop goes on to the next.
    /// </summary>
    private void CompleteSourceValues(IEnumerable<ResultPair> resultPairs, List<GetSourceValueResult> results)
    {
        // Position counter into results, kept because resultPairs is only an IEnumerable and
        // cannot be indexed.
        int index = 0;

        foreach (var resultPair in resultPairs)
        {
            try
            {
                var result = results.ElementAt(index);
                // The stored data may have a bit masked according to the pair's reference id
                // before it reaches the caller; quality and timestamp are carried over unchanged
                // into the new result.
                var maskedValue = new ValueBitMasker().MaskBitIfNecessary(resultPair.ReferenceId, result.Value.Data);
                var completedResult = new GetSourceValueResult(new SourceValue(maskedValue, result.Value.Quality, result.Value.Timestamp));

                resultPair.Result.SetAsCompleted(completedResult, null, false);
            }
            catch (StatusException ex)
            {
                var logEntry = new LogEntry("StatusException was caught.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                if (Logger.ShouldLog(logEntry)) { Logger.Log(logEntry); }
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("Exception was caught.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                if (Logger.ShouldLog(logEntry)) { Logger.Log(logEntry); }
            }

            // Incremented outside the try, so a pair that throws still advances the index and
            // later pairs keep their matching results; a results list shorter than resultPairs
            // makes ElementAt throw, and that is caught and logged like any other failure.
            index++;
        }
    }

    /// <summary>
    /// Sends all of a device's changes as one ValueChangedEventArgs instead of one event per
    /// reference. The event's items are built outside the try, and sourceValues must hold at least
    /// as many entries as referenceIds, matched by position.
    /// </summary>
    private void RaiseValueChanges(SystemId device, IEnumerable<IdedValueItemReferenceIdentifier> referenceIds, List<SourceValue> sourceValues, CallHandleContext handleContext)
    {
        var valueChangedArgs = new ValueChangedEventArgs(device, false);
        int index = 0;

        foreach (var refId in referenceIds)
        {
            // Each change has no workspace handle and is tagged "ParameterValue". The caller's
            // handle context is carried along, so listeners can relate the change to the request
            // that caused it.
            valueChangedArgs.ValueList.Add(new ValueChange(refId, (WorkspaceHandle)null, "ParameterValue", sourceValues.ElementAt(index), handleContext));
            index++;
        }

        // Exceptions thrown by listeners are logged and not rethrown. HandleSendReply calls this
        // from its finally step, and CompleteSourceValues would be skipped if an exception escaped
        // here.
        try
        {
            OnNotifyValueChanged(valueChangedArgs);
        }
        catch (StatusException ex)
        {
            var logEntry = new LogEntry("StatusException was caught.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            if (Logger.ShouldLog(logEntry)) { Logger.Log(logEntry); }
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("Exception was caught.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            if (Logger.ShouldLog(logEntry)) { Logger.Log(logEntry); }
        }
    }

    /// <summary>
    /// Builds count identical entries, used to give every reference the same failure value; a count
    /// of 0 gives an empty list.
    /// </summary>
    private List<SourceValue> CreateSourceValues(int count, object value, DataQuality quality)
    {
        var sourceValues = new List<SourceValue>();

        for (int i = 0; i < count; i++)
        {
            // Each entry reads the clock on its own, so the timestamps may differ slightly within
            // one batch.
            sourceValues.Add(new SourceValue(value, quality, DateTime.UtcNow));
        }

        return sourceValues;
    }

    /// <summary>
    /// Callback to process the reply for resume send request.
    /// </summary>
    /// <param name="state">The send result and the Id of the device associated with the response.</param>
    private void HandleSendReply(object state)
    {
        // Only continue if the state is a Tuple<sendRequestResult, string>
        var taskStateTuple = state as Tuple<SendRequestResult, string>;

        // A state of the wrong type is logged and the method returns before anything else, so no
        // consumer is updated and no result pair is completed.
        if (taskStateTuple == null)
        {
            var errorEntry = new LogEntry(string.Format("state object error - expected [{0}] - actual [{1}]", typeof(Tuple<SendRequestResult, DeviceResultBatch>), state.GetType()), TraceEventType.Error);

            Logger.Log(errorEntry);
            return;
        }

        var reply = taskStateTuple.Item1;
        var deviceId = taskStateTuple.Item2;
        // Get the pending requests associated with the device.
        var DeviceStateTuple = ItemResolver.LookupItem(deviceId);

        // The reference list is logged here before parsing, so the trace shows what was requested
        // even if parsing fails.
        var allListRefIds = DeviceStateTuple.ResultSet.GetReferences().ToList();

        List<SourceValue> sourceValueList = null;
        List<GetSourceValueResult> sourceargs = null;
        List<ParsedResponseEntry> completedRefIdsWorkList = null;

        // Build a cheap list of IdedValueItemReferenceIdentifiers
        var stringBuilder = new StringBuilder();
        foreach (var refId in allListRefIds)
        {
            stringBuilder.AppendLine($"\t[{refId.GetAttributeAccessKeyAsString()}]");
        }

        var logEntry = new LogEntry(string.Format("SourceCallback{0}{1}", Environment.NewLine, stringBuilder));
        Logger.Log(logEntry);

        try
        {
            // An unsuccessful send still goes through the finally step. Every reference gets a
            // null value whose quality carries the reply's status, and every pair gets a matching
            // failed result.
            if (!reply.Status.IsSuccessful)
            {
                var failedQuality = new DataQuality(QualityEnum.ShuttingDown, reply.Status, QualityEnum.OutOfService);
                sourceValueList = CreateSourceValues(allListRefIds.Count, null, failedQuality);
                sourceargs = CreateSourceValueResults(DeviceStateTuple.ResultPairs, null, failedQuality);
                return;
            }

            // Parse the values from the response object.  If there is an issue, this will throw an exception as if the device
            // failed to respond for the request.  This is extremely abnormal, only occurs when the device has
            // responded with garbage to the protocol request.
            var dataqualityOfValues = Translator.ParseResponseQuality(DeviceStateTuple.ResultSet, reply.Response, out completedRefIdsWorkList, out long receiveTick);

            // Read again after parsing, because ParseResponseQuality receives the result set and
            // the reference list is rebuilt from it here.
            allListRefIds = DeviceStateTuple.ResultSet.GetReferences().ToList();

            // A null work list means there are no per-item values. Each reference then gets a null
            // value with the overall quality the parser returned.
            if (completedRefIdsWorkList == null)
            {
                sourceValueList = CreateSourceValues(allListRefIds.Count, null, dataqualityOfValues);
                sourceargs = CreateSourceValueResults(DeviceStateTuple.ResultPairs, null, dataqualityOfValues);
                return;
            }

            // Note that the request and response are NOT in the same order
            sourceargs = new List<GetSourceValueResult>();

            // Each pending pair is matched by value access key to a parsed item. The nested search
            // costs pairs times entries but does not depend on order. For example, pairs A, B
            // against parsed B, A still give A's value to A.
            foreach (var resultPair in DeviceStateTuple.ResultPairs)
            {
                bool found = false;
                SourceValue sourceValue = null;

                foreach (var parsedEntry in completedRefIdsWorkList)
                {
                    var valueItem = parsedEntry as DdValueItem;

                    if (valueItem == null || !resultPair.ReferenceId.ValueAccessKeyEquals(valueItem.ReferenceId))
                    {
                        continue;
                    }

                    // An item's own quality is used only when it is an error and the reply as a
                    // whole is usable. Otherwise the overall quality applies, so a reply-wide
                    // failure overrides any per-item quality.
                    var valueDataQuality = valueItem.Quality.IsError && dataqualityOfValues.IsUsable ? valueItem.Quality : dataqualityOfValues;
                    sourceValue = new SourceValue(valueItem.Value, valueDataQuality, DateTime.UtcNow);
                    found = true;
                    break;
                }

                // A pair with no matching item in the reply is still completed, with a null value
                // and the overall quality.
                if (!found)
                {
                    sourceValue = new SourceValue(null, dataqualityOfValues, DateTime.UtcNow);
                }

                sourceargs.Add(new GetSourceValueResult(sourceValue));
            }

            // Create the SourceValues for the value changes and the local value store.
            sourceValueList = new List<SourceValue>();
            // From here the reference list holds only the references actually returned in the
            // reply, in reply order. Pairs were built in request order above, but this list and
            // sourceValueList stay aligned by position.
            allListRefIds.Clear();

            foreach (var parsedEntry in completedRefIdsWorkList)
            {
                var valueItem = parsedEntry as DdValueItem;

                if (valueItem == null)
                {
                    continue;
                }

                try
                {
                    var parsedVal = valueItem.Quality.IsError && dataqualityOfValues.IsUsable ? valueItem.Quality : dataqualityOfValues;
                    var sourceValue = new SourceValue(valueItem.Value, parsedVal, DateTime.UtcNow);

                    // The value is stored locally under the request's call context before it is
                    // added to the lists. If storing throws, the reference and its value are both
                    // left out, which keeps the two lists the same length.
                    StoreLocalValue(((OperationRequest)DeviceStateTuple.ResultSet).CallContext, parsedVal, valueItem.ReferenceId, sourceValue);
                    allListRefIds.Add(valueItem.ReferenceId);
                    sourceValueList.Add(sourceValue);
                }
                catch (Exception ex)
                {
                    // swallow this exception and move on to process the next value in the response
                    // Log it to the trace file but nothing else
                    var valueEntry = new LogEntry("[CompleteSourceValueWork] Unable process parsed value", TraceEventType.Error);
                    valueEntry.ExtendedProperties.Add("RefId", valueItem.ReferenceId);
                    valueEntry.ExtendedProperties.Add("Exception", ex);
                    if (Logger.ShouldLog(valueEntry)) { Logger.Log(valueEntry); }
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // Unable to complete the request because the communication service has gone away
            sourceValueList = new List<SourceValue>();
            sourceargs = new List<GetSourceValueResult>();

            // One failed result for each result pair, so every waiting request is completed.
            for (int i = 0; i < DeviceStateTuple.ResultPairs.Count(); i++)
            {
                sourceargs.Add(new GetSourceValueResult(new Status(null, StatusType.Fail, false), new SourceValue(null, new DataQuality(QualityEnum.DeviceCommunicationError, null, QualityEnum.OutOfService), DateTime.Now)));
            }

            // Clear out the incoming reference identifiers when the callback is complete.
            allListRefIds = new List<IdedValueItemReferenceIdentifier>();
            // The empty reference and value lists mean the finally step applies nothing and raises
            // an event with no changes. Each result pair is still completed with a Fail status and
            // a communication-error quality.
            return;
        }
        catch (StatusException ex)
        {
            var errorEntry = new LogEntry("Unable to parse reply.", TraceEventType.Error);
            errorEntry.ExtendedProperties.Add("Exception", ex);
            if (Logger.ShouldLog(errorEntry)) { Logger.Log(errorEntry); }
            // The status carried by the exception goes into the quality, so callers can see why
            // parsing failed.
            var dataQualityValue = new DataQuality(QualityEnum.ShuttingDown, ex.Status, QualityEnum.OutOfService);
            sourceValueList = CreateSourceValues(allListRefIds.Count, null, dataQualityValue);
            sourceargs = CreateSourceValueResults(DeviceStateTuple.ResultPairs, null, dataQualityValue);
            return;
        }
        catch (Exception ex)
        {
            var errorEntry = new LogEntry("Unable to parse reply", TraceEventType.Error);
            errorEntry.ExtendedProperties.Add("Exception", ex);
            if (Logger.ShouldLog(errorEntry)) { Logger.Log(errorEntry); }
            // A non-status exception has no status of its own, so a generic unhandled-exception
            // status is used.
            var dataQualityValue = new DataQuality(QualityEnum.ShuttingDown, new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.StatusUnhandledException), QualityEnum.OutOfService);
            sourceValueList = CreateSourceValues(allListRefIds.Count, null, dataQualityValue);
            sourceargs = CreateSourceValueResults(DeviceStateTuple.ResultPairs, null, dataQualityValue);
            return;
        }
        finally
        {
            // Runs on every path once the try block is entered, including the early returns. The
            // scan controller is updated first, then listeners are notified, then waiting callers
            // are released.
            scanController.ApplySourceValues(allListRefIds, sourceValueList);
            RaiseValueChanges(reply.Device, allListRefIds, sourceValueList, DeviceStateTuple.Context);
            CompleteSourceValues(DeviceStateTuple.ResultPairs, sourceargs);
        }
    }
}

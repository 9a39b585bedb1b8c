/*
 * Resolves the current value of one parameter for the download workspace. It either uses a value
 * held in workspace storage or reads from the data source asynchronously. Values held locally are
 * finished on the calling thread. Source reads finish in a callback, which falls back to a
 * resolved default value when the read yields no data. Every path runs the OnPostRead variable
 * actions on the value. Bit items are then reduced to 0 or 1 against the mask in the value access
 * key, and the quality's secondary part is marked SpecialRight when IsValueInRange holds.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;

/// <summary>
/// Download Workspace
/// Reads parameter values from the locally modified workspace storage or, otherwise,
/// from the data source, and applies the variable actions to the values read.
/// </summary>
public class DownloadWorkspace : TransferConfigWorkspace, IDownloadWorkspace, ITransferConfigWorkspace
{
    #region Constructor

    /// <summary>
    /// The reader data source is passed to the base for two of its data source arguments, and the
    /// workspace identity is fixed to WorkspaceId.Download.
    /// </summary>
    public DownloadWorkspace(IDataSource parameterCachingDataSource, IDataSource parameterReaderDataSource, IEddService eddService,
                    IView view,
                    IDefaultValueResolver defaultValueResolver,
                    ILogger workspaceLogger,
                    IConfigurationSettings configurationSettings,
                    IWorkspaceStorage workspaceStorage,
                    IAttributeResolverLocator attributeResolverLocator,
                    ICallContextManager callContextManager,
                    ICircularDependencyChecker circularDependencyChecker,
                    IActionHandler actionHandler
        )
        : base(parameterCachingDataSource, parameterReaderDataSource, parameterReaderDataSource, eddService, view, defaultValueResolver, workspaceLogger, configurationSettings, workspaceStorage, attributeResolverLocator, callContextManager, circularDependencyChecker, WorkspaceId.Download, actionHandler)
    {
        // DO NOT PLACE ANY LOGIC HERE!
    }

    #endregion


    #region public members

    /// <summary>
    /// BeginGetValue
    /// Get Value of one parameter
    /// </summary>
    public override IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        if (referenceIdentifier == null) { throw new ArgumentNullException(nameof(referenceIdentifier)); }
        if (callback == null) { throw new ArgumentNullException("callback"); }
        // A null callback is rejected because completion is always reported through this
        // AsyncResult, whether it finishes on this thread or in a later callback.
        var ar = new AsyncResult<Value>(callback, state);
        try
        {
            object value;
            DataQuality dataQuality;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> variableActionsChangedElements = null;
            IVariable backupVariable;
            DateTime timestamp;
            // When IsCachedValueFresh returns true, the value is read from the data source.
            // Otherwise the out parameters backupVariable, dataQuality and timestamp supply an
            // in-memory value that is finished synchronously below.
            if (IsCachedValueFresh(context, referenceIdentifier, out backupVariable, out dataQuality, out timestamp))
            {
                var source = new GetSourceValueSpecifier(GetView().SystemId, referenceIdentifier, ConfigurationSettings.DefaultParameterReadPriority, context, false);
                // The specifier and the caller's AsyncResult travel together as the async state,
                // so the completion handler can find the reference identifier and complete the
                // right request.
                this.DataSource.BeginGetSourceValue(source, context, new AsyncCallback(OnGetValueCompleted), new Tuple<GetSourceValueSpecifier, IAsyncResult>(source, ar));
            }
            else
            {
                // The raw value is kept in originalValue so the check below can tell whether the
                // actions changed it directly.
                value = backupVariable.GetValue(referenceIdentifier);
                object originalValue = value;
                if (ActionHandler.ExecuteVariableActionsOnAccess(context, null, VariableActionType.OnPostRead, WorkspaceHandle, referenceIdentifier, ref value, out variableActionsChangedElements))
                {
                    // The actions ran but left this value unchanged. If an entry in the
                    // changed-elements list has the same value access key, that entry's value
                    // replaces it, and quality becomes Good.
                    if (AreValuesEqual(originalValue, value))
                    {
                        foreach (var element in variableActionsChangedElements)
                        {
                            if (((DdItemReferenceIdentifier)element.Key).ValueAccessKeyEquals((DdItemReferenceIdentifier)referenceIdentifier))
                            {
                                value = element.Value;
                                dataQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // The actions reported failure, so the primary quality is downgraded to
                    // Uncertain_NoSpecificReason while any additional information is kept.
                    dataQuality = new DataQuality(QualityEnum.Uncertain_NoSpecificReason, dataQuality.AdditionalInformation, QualityEnum.Good);
                }

                // For bit items the stored value holds a whole bit field, and the last key
                // element's ItemId acts as the mask. For example, ItemId 0x04 with value 0x06
                // gives 0x04, which is non-zero, so the result is 1u; with value 0x03 it gives 0,
                // so the result is 0u.
                if (value != null
                    && ((DdItemReferenceIdentifier)referenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
                {
                    //Treat the Value filedId match and update the value accordingly. 
                    //Filed Match in Value Access Key.
                    var fieldMatch = referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(value);
                    value = fieldMatch != default(ulong) ? 1u : 0u;
                }

                // Being in range does not change the primary quality. It only sets the secondary
                // quality to SpecialRight.
                if (IsValueInRange(referenceIdentifier, context, value))
                {
                    dataQuality.UpdateSecondaryQuality(QualityEnum.SpecialRight);
                }

                //With In Memory Value
                Value valueWithTimestamp = new Value(value, new Timestamp(timestamp, DateTime.UtcNow), ExtractDeviceResponseQuality(dataQuality, context));
                // The final argument marks completion as synchronous, because no source read was
                // started on this path.
                ar.SetAsCompleted(valueWithTimestamp, null, true);
            }
        }
        catch (ObjectDisposedException)
        {
            // A disposed workspace is not treated as a failure. The request completes with null
            // data and ShuttingDown quality.
            Value value = new Value(null, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality(QualityEnum.ShuttingDown, null, QualityEnum.Good));
            ar.SetAsCompleted(value, null, true);
        }
        return ar;
    }

    /// <summary>
    /// BeginGetValueWithoutPendingQuality
    /// Get Value of one parameter without a pending quality
    /// </summary>
    public override IAsyncResult BeginGetValueWithoutPendingQuality(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        if (referenceIdentifier == null) { throw new ArgumentNullException(nameof(referenceIdentifier)); }
        if (callback == null) { throw new ArgumentNullException("callback"); }
        var ar = new AsyncResult<Value>(callback, state);
        // Workspace storage is queried directly here. Only a variable flagged IsModified is served
        // from memory; anything else goes to the data source.
        var backupVariable = GetWorkspaceStorage().Get(GetView().SystemId, referenceIdentifier) as IVariable;
        if (backupVariable != null && backupVariable.IsModified)
        {
            // Both parts of the timestamp are the current time, because a locally modified value
            // has no source time.
            Timestamp time = new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
            // The in-memory value starts with Good quality, which ExtractDeviceResponseQuality
            // then adjusts for the call context.
            DataQuality dataQuality = ExtractDeviceResponseQuality(new DataQuality(QualityEnum.Good, null, QualityEnum.Good), context);
            object value = backupVariable.GetValue(referenceIdentifier);
            object originalValue = value;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> variableActionsChangedElements = null;
            // The variable actions and bit handling below are the same as in BeginGetValue,
            // applied to the locally modified value.
            if (ActionHandler.ExecuteVariableActionsOnAccess(context, null, VariableActionType.OnPostRead, WorkspaceHandle, referenceIdentifier, ref value, out variableActionsChangedElements))
            {
                if (AreValuesEqual(originalValue, value))
                {
                    foreach (var element in variableActionsChangedElements)
                    {
                        if (((DdItemReferenceIdentifier)element.Key).ValueAccessKeyEquals((DdItemReferenceIdentifier)referenceIdentifier))
                        {
                            value = element.Value;
                            dataQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                            break;
                        }
                    }
                }
            }
            else
            {
                dataQuality = new DataQuality(QualityEnum.Uncertain_NoSpecificReason, dataQuality.AdditionalInformation, QualityEnum.Good);
            }

            if (value != null
                && ((DdItemReferenceIdentifier)referenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
            {
                //Filed Match in Value Access Key.
                var fieldMatch = referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(value);
                value = fieldMatch != default(ulong) ? 1u : 0u;
            }

            if (IsValueInRange(referenceIdentifier, context, value))
            {
                dataQuality.UpdateSecondaryQuality(QualityEnum.SpecialRight);
            }

            //With In Memory Value
            Value valueWithTimestamp = new Value(value, time, dataQuality);
            ar.SetAsCompleted(valueWithTimestamp, null, true);
        }
        else
        {
            var source = new GetSourceValueSpecifier(GetView().SystemId, referenceIdentifier, ConfigurationSettings.DefaultParameterReadPriority, context, false);
            // The read completes in GetValueCallback, which always reports the result as
            // asynchronous.
            this.DataSource.BeginGetSourceValueWithoutPendingQuality(source, context, new AsyncCallback(GetValueCallback), new Tuple<GetSourceValueSpecifier, IAsyncResult>(source, ar));
        }
        return ar;
    }

    /// <summary>
    /// Runs in two phases. The first turns the source read into a value or a status. The second
    /// resolves a default when no value was obtained, runs the variable actions, and completes the
    /// caller's AsyncResult exactly once at the end.
    /// </summary>
    private void GetValueCallback(IAsyncResult ar)
    {

        // Holds either a status or a source quality, whichever describes the read, and is handed
        // to ResolveDefaultValue when no data came back.
        object staus;

        Tuple<GetSourceValueSpecifier, IAsyncResult> tuple = (Tuple<GetSourceValueSpecifier, IAsyncResult>)ar.AsyncState;
        var callContext = tuple.Item1.Context;

        AsyncResult<Value> AsyncResult = (AsyncResult<Value>)tuple.Item2;
        Value valueWithTimestamp = null;
        try
        {
            GetSourceValueResult SourceValueStatusFromSourceWorkspace;
            // EndGetSourceValue can throw, and the catch blocks below map each exception to a
            // status instead of letting it escape the callback.
            SourceValueStatusFromSourceWorkspace = this.DataSource.EndGetSourceValue(ar);
            //if source data read could not be completed successfully
            if (!SourceValueStatusFromSourceWorkspace.Status.IsSuccessful)
            {
                staus = SourceValueStatusFromSourceWorkspace.Status;
            }
            else
            {
                SourceValue sourceValueFromSourceWorkspace = SourceValueStatusFromSourceWorkspace.Value;
                staus = sourceValueFromSourceWorkspace.Quality;
                // A successful read with null Data leaves valueWithTimestamp null, so the second
                // phase resolves a default value using the source quality as the status.
                if (sourceValueFromSourceWorkspace.Data != null)
                {
                    // The source's own timestamp is kept, with the current time as the second
                    // part.
                    Timestamp timeStamp = new Timestamp(sourceValueFromSourceWorkspace.Timestamp, DateTime.UtcNow);
                    object sourceData = sourceValueFromSourceWorkspace.Data;
                    DataQuality dataQuality = ExtractDeviceResponseQuality(sourceValueFromSourceWorkspace.Quality, callContext);
                    if (IsValueInRange(tuple.Item1.ReferenceIdentifier, callContext, sourceData))
                    {
                        dataQuality.UpdateSecondaryQuality(QualityEnum.SpecialRight);
                    }
                    valueWithTimestamp = new Value(sourceData, timeStamp, dataQuality);
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // A disposed data source is reported as OperationCanceled rather than as an error.
            staus = new ConfigurationStatus(StatusCodes.CommonStatus.OperationCanceled);
        }
        catch (StatusException ex)
        {
            staus = ex.Status;
        }
        catch (Exception ex)
        {
            // Unexpected exceptions are logged only if the logger accepts the entry, and then
            // reported as InternalServerError.
            var logEntry = new LogEntry("Unhandled exception occurred in GetValueCallback().", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            if (Logger.ShouldLog(logEntry))
            {
                Logger.Log(logEntry);
            }

            staus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InternalServerError);
        }

        Exception exception = null;
        try
        {
            // Logic to Handle global & local variable and timestamp and quality 
            if (valueWithTimestamp == null)
            {
                // The default value is resolved from the status gathered above. Any exception it
                // returns is passed to the caller on completion instead of being thrown.
                exception = ResolveDefaultValue(tuple.Item1.ReferenceIdentifier, callContext, staus, false, out valueWithTimestamp);
            }

            object value = null;
            if (valueWithTimestamp != null)
            {
                value = valueWithTimestamp.Data;
            }
            // With neither a source value nor a default, the current time is used and the data
            // stays null.
            Timestamp timeStamp = valueWithTimestamp != null ? valueWithTimestamp.Timestamp : new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
            object defaultValue = value;
            // A copy of the value before the actions run is kept in defaultValue, so the check
            // below can tell whether the actions changed it directly.
            DataQuality dataQuality;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> variableActionsChangedElements = null;
            //for Actions
            if (ActionHandler.ExecuteVariableActionsOnAccess(callContext, null, VariableActionType.OnPostRead, WorkspaceHandle, tuple.Item1.ReferenceIdentifier, ref value, out variableActionsChangedElements))
            {
                // After successful actions the quality from the source or default value is kept.
                // When there is no value, it is Good.
                if (valueWithTimestamp != null)
                {
                    dataQuality = valueWithTimestamp.Quality;
                }
                else
                {
                    dataQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                }

                // Same rule as in BeginGetValue: an unchanged value is replaced by a changed
                // element with a matching value access key, and quality becomes Good.
                if (AreValuesEqual(defaultValue, value))
                {
                    var identifier = ((DdItemReferenceIdentifier)tuple.Item1.ReferenceIdentifier);
                    foreach (var element in variableActionsChangedElements)
                    {
                        if (((DdItemReferenceIdentifier)element.Key).ValueAccessKeyEquals(identifier))
                        {
                            value = element.Value;
                            dataQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                            break;
                        }
                    }
                }
            }
            else
            {
                if (valueWithTimestamp != null)
                {
                    // Failed actions downgrade the primary quality to Uncertain_NoSpecificReason,
                    // keeping the additional information from the value when there is one.
                    dataQuality = new DataQuality(QualityEnum.Uncertain_NoSpecificReason, valueWithTimestamp.Quality.AdditionalInformation, QualityEnum.Good);
                }
                else
                {
                    dataQuality = new DataQuality(QualityEnum.Uncertain_NoSpecificReason, null, QualityEnum.Good);
                }
            }

            // The same bit-field masking as in BeginGetValue, applied here to the value from the
            // source or the default.
            if (value != null
                && ((DdItemReferenceIdentifier)tuple.Item1.ReferenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
            {
                //Filed Match in Value Access Key.
                var fieldMatch = tuple.Item1.ReferenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(value);
                value = fieldMatch != default(ulong) ? 1u : 0u;
            }

            // This runs on the value after actions and masking, so SpecialRight reflects the final
            // value.
            if (IsValueInRange(tuple.Item1.ReferenceIdentifier, callContext, value))
            {
                dataQuality.UpdateSecondaryQuality(QualityEnum.SpecialRight);
            }

            valueWithTimestamp = new Value(value, timeStamp, dataQuality);
        }
        catch (ObjectDisposedException)
        {
            // The workspace has been retired; complete with what is available.
        }
        catch (Exception e)
        {
            // The exception is logged with the reference identifier and also handed to the caller
            // on completion, along with any value built before it was thrown.
            exception = e;
            var logEntry = new LogEntry("Unhandled exception occurred in ModifiableWorkspace.GetValueCallbackWithoutPendingQuality() - Fetching Default Value or running Actions.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            logEntry.ExtendedProperties.Add("ReferenceIdentifier", tuple.Item1.ReferenceIdentifier);
            Logger.Log(logEntry);
        }
        // Completed as asynchronous because this runs inside the data source's callback.
        AsyncResult.SetAsCompleted(valueWithTimestamp, exception, false);

    }
    #endregion
}

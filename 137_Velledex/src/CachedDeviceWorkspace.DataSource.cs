/*
 * Serves value reads for the device workspace and builds the parameter lists used for update
 * notifications. BeginGetSourceValue either answers from the workspace cache or forwards the
 * request to the underlying DataSource, and OnSourceValueRetrieved completes the caller's
 * AsyncResult when the forwarded call returns. CollectWriteValueInfos walks update references
 * recursively, and BuildParameterValues keeps only the entries whose live value differs from the
 * stored one. The config change counter methods pass through to DataSource only when it implements
 * IOnlineDataSource.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;

public partial class CachedDeviceWorkspace : WorkspaceBase, IDeviceWorkspace, IWritableWorkspace, IWorkspace, IDataNotification, IDisposable, IDataSource
{
    #region IDataSource Implementation
    /// <summary>
    /// Every path completes the returned AsyncResult: in-line for cache and error results, or later
    /// through OnSourceValueRetrieved for forwarded calls.
    /// </summary>
    public IAsyncResult BeginGetSourceValue(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<GetSourceValueResult>(callback, state);

        try
        {
            IVariable variable;
            DataQuality quality;
            DateTime timestamp;
            // When TryGetCachedValue returns true, the request goes to DataSource and the outer
            // asyncResult travels as state. Otherwise the result is built from the out values,
            // with quality passed through ApplyQualityChain for the specifier's context.
            if (TryGetCachedValue(context, getSourceValueSpecifier.ReferenceIdentifier, out variable, out quality, out timestamp))
            {
                DataSource.BeginGetSourceValue(getSourceValueSpecifier, context, OnSourceValueRetrieved, asyncResult);
            }
            else
            {
                var result = new GetSourceValueResult(new SourceValue(variable.GetValue(getSourceValueSpecifier.ReferenceIdentifier), ApplyQualityChain(quality, getSourceValueSpecifier.Context), timestamp));
                // The third argument marks this result as completed synchronously, because the
                // callback runs before Begin returns.
                asyncResult.SetAsCompleted(result, null, true);
            }
        }
        catch (ObjectDisposedException)
        {
            // A disposed workspace yields a null value with ShuttingDown quality and Substitute as
            // the secondary quality, rather than an exception.
            var result = new GetSourceValueResult(new SourceValue(null,
                new DataQuality(QualityEnum.ShuttingDown, null, QualityEnum.Substitute),
                DateTime.Now));
            asyncResult.SetAsCompleted(result, null, true);
        }
        catch (Exception ex) 
        { 
            // Any other failure is logged under the General and WorkspaceStorage categories and
            // reported as a StatusError substitute value, so callers always get a result.
            LogEntry logEntry = new LogEntry("Exception occurred in BeginGetSourceValue().", new List<string>() { "General", "WorkspaceStorage" },
                                                null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            if (logger.ShouldLog(logEntry)) logger.Log(logEntry);

            var result = new GetSourceValueResult(new SourceValue(null,
                new DataQuality(QualityEnum.StatusError, null, QualityEnum.Substitute),
                DateTime.Now));
            asyncResult.SetAsCompleted(result, null, true);
        }

        return asyncResult;
    }

    public IAsyncResult BeginGetSourceValueWithoutPendingQuality(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        // Delegates unchanged, so it behaves exactly like BeginGetSourceValue.
        return BeginGetSourceValue(getSourceValueSpecifier, context, callback, state);
    }        

    private void OnSourceValueRetrieved(IAsyncResult asyncResult)
    {
        // The AsyncState carries the outer AsyncResult that BeginGetSourceValue handed over.
        var getValueResult = (AsyncResult<GetSourceValueResult>)asyncResult.AsyncState;
        Exception exception = null;
        GetSourceValueResult result = null;
        try
        {
            result = DataSource.EndGetSourceValue(asyncResult);
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            // Completing in finally ensures the caller is released whether EndGetSourceValue
            // returns or throws. The exception, if any, is passed on and result stays null.
            getValueResult.SetAsCompleted(result, exception, false);
        }
    }

    #endregion IDataSource Implementation

    /// <summary>
    /// Reads straight from workspace storage for the view's SystemId and returns null when no
    /// variable is stored for refId.
    /// </summary>
    private object GetVariableValue(IdedValueItemReferenceIdentifier refId)
    {
        IVariable outVar;
        outVar = (IVariable)this.GetWorkspaceStorage().Get(this.GetView().SystemId, refId);

        object returnValue = null;

        if (outVar != null)
        {
            returnValue = outVar.GetValue(refId);
        }

        return returnValue;
    }

    /// <summary>
    /// Fills addedWVIs in place and returns that same list; it does nothing unless the notification
    /// service asks for update parameters.
    /// </summary>
    private IEnumerable<WriteValueInfo> CollectWriteValueInfos(CallHandleContext context, IdedValueItemReferenceIdentifier valueIdentifier, ref List<WriteValueInfo> addedWVIs)
    {
        if (this.notificationService.ShouldIncludeUpdateParameters)
        {
            // The current identifier sits at index 0 while its children are visited, so the
            // duplicate check below also matches identifiers still being expanded higher up the
            // recursion, which stops cycles.
            addedWVIs.Insert(0, new WriteValueInfo(valueIdentifier, null, true));

            IdedValueItemReferenceIdentifier conditionalValueAccessKeyRefId = null;

            ReferenceIdentifierBuilder referenceIdentifierBuilder = new ReferenceIdentifierBuilder();

            foreach (var refInfo in GetEddService().GetUpdateRefIds(context, valueIdentifier))
            {
                conditionalValueAccessKeyRefId = referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(refInfo.ResolvedItemType, refInfo.AttributeAccessKey, referenceIdentifierBuilder.MakeValueAccessKey(refInfo.AttributeAccessKey));

                var addedSame = false;
                foreach (var wvi in addedWVIs)
                    if (wvi.ValueIdentifier.ValueAccessKeyEquals(conditionalValueAccessKeyRefId))
                    {
                        addedSame = true;
                        break;
                    }
                
                if (addedSame == false)
                {
                    // Only identifiers with a non-null stored value are added, but the recursion
                    // still follows their own update references.
                    object value = GetVariableValue(conditionalValueAccessKeyRefId);
                    if (value != null)
                        addedWVIs.Add(new WriteValueInfo(conditionalValueAccessKeyRefId, value, false));

                    CollectWriteValueInfos(context, conditionalValueAccessKeyRefId, ref addedWVIs);
                }
            }

            // Removes this call's own marker. Nested calls remove theirs before returning, so
            // index 0 is again this call's entry.
            addedWVIs.RemoveAt(0);
        }

        return addedWVIs;
    }

    private IEnumerable<ParameterValue> BuildParameterValues(CallHandleContext context, IEnumerable<WriteValueInfo> wvis)
    {
        List<ParameterValue> parameterValues = new List<ParameterValue>();

        foreach (var wvi in wvis)
        {
            // An empty callback is passed and EndGetValue is called right away, so each value is
            // taken in-line, one identifier after another.
            var getValueAsyncResult = BeginGetValue(wvi.ValueIdentifier, context, asyncResult => { }, null);
            Value writeValueResultValue = EndGetValue(getValueAsyncResult);

            // Values of unusable quality are skipped. A usable value is kept only when it differs
            // from the value read from storage during collection.
            if (writeValueResultValue.Quality.IsUsable)
            {
                if (!AreValuesEqual(wvi.Value, writeValueResultValue.Data))
                {
                    var symbol = GetParameterInfo(wvi.ValueIdentifier, context);
                    var isMemberOfRecord = GetEddService().IsMemberOfCharacteristicRecord(wvi.ValueIdentifier, context);
                    parameterValues.Add(new ParameterValue(wvi.ValueIdentifier, writeValueResultValue.Data, symbol.Item1, symbol.Item2, symbol.Item3, isMemberOfRecord));
                }
            }
        }

        return parameterValues;
    }

    public bool GetConfigChangeCounterRefIds(CallHandleContext context, List<IdedValueItemReferenceIdentifier> refIds, out List<IdedValueItemReferenceIdentifier> cccRefIds)
    {
        // Without an IOnlineDataSource there are no counters, so the method returns false with a
        // null list.
        var cccDataSource = this.DataSource as IOnlineDataSource;
        if (cccDataSource != null)
        {
            return cccDataSource.GetConfigChangeCounterRefIds(context, refIds, out cccRefIds);
        }

        cccRefIds = null;
        return false;
    }

    public bool IsCccCurrent(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId)
    {
        // Reports false when DataSource lacks counter support.
        var cccDataSource = this.DataSource as IOnlineDataSource;
        if (cccDataSource != null)
        {
            return cccDataSource.IsCccCurrent(context, cccRefId);
        }

        return false;
    }

    /// <summary>
    /// Bundles the symbol name, type and size, and parameter class in the order the ParameterValue
    /// constructor takes them.
    /// </summary>
    private Tuple<string, ParameterTypeAndSize, ClassEnum> GetParameterInfo(IdedValueItemReferenceIdentifier refId, CallHandleContext context)
    {
        var symbolName = this.GetEddService().GetSymbolNameFromItemId(new ItemId(refId.GetVariableItemId()), context);
        var typeAndSize = this.GetEddService().GetParameterTypeAndSize(refId, context);
        var classType = GetEddService().GetParameterClass(refId, context);

        return new Tuple<string,ParameterTypeAndSize, ClassEnum>(symbolName, typeAndSize, classType);
    }

    public bool ReadConfigChangeCounter(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId, out ParameterValue paramValue)
    {
        // The counter is read as an unsigned 32-bit value and boxed into the ParameterValue.
        uint cccValue = 0;
        var cccDataSource = this.DataSource as IOnlineDataSource;
        if (cccDataSource == null)
        {
            paramValue = null;
            return false;
        }

        // When the read fails or counters are unsupported, the method returns false with
        // paramValue null. When it succeeds, the value is wrapped with the same symbol and record
        // details as a changed parameter.
        if (cccDataSource.ReadConfigChangeCounter(context, cccRefId, out cccValue))
        {
            var symbol = GetParameterInfo(cccRefId, context);
            var isMemberOfRecord = GetEddService().IsMemberOfCharacteristicRecord(cccRefId, context);
            paramValue = new ParameterValue(cccRefId, cccValue, symbol.Item1, symbol.Item2, symbol.Item3, isMemberOfRecord);
            return true;
        }

        paramValue = null;
        return false;
    }
}

/*
 * Serves device variable reads from a cache in workspace storage and falls back to an asynchronous
 * data source read when the cached entry is missing, unusable or too old. TryGetCachedValue
 * decides freshness from the stored quality and timestamp, using HasMatchingAttribute to pick the
 * age limit. BeginGetValue either finishes at once from a fresh cached variable, after running Get
 * actions, bit extraction and quality handling, or hands the read to DataSource with
 * GetValueCallback2. HandleValueChanged and HandleConfigChanged forward change events to the base
 * notification, and the config handler also updates configChangeMonitor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public partial class CachedDeviceWorkspace : WorkspaceBase, IDeviceWorkspace, IWritableWorkspace, IWorkspace, IDataNotification, IDisposable, IDataSource
{
    /// <summary>
    /// Takes an untyped state object and passes it to base.RaiseNotifyValueChanged only when it is
    /// a ValueChangedEventArgs. A wrong type is logged and dropped, and any exception is logged and
    /// swallowed, so a failing notification never reaches the caller.
    /// </summary>
    private void HandleValueChanged(object state)
    {
        try
        {
            var args = state as ValueChangedEventArgs;
            if (args == null)
            {
                // This should NEVER happen!!!  Log the problem and return...
                LogEntry logEntry = new LogEntry(string.Format("state object error - expected [{0}] - actual [{1}]", typeof(ValueChangedEventArgs), state.GetType()), TraceEventType.Error);
                logger.Log(logEntry);
                return;
            }

            base.RaiseNotifyValueChanged(args);
        }
        catch (System.Exception ex)
        {
            // Catch all exception handling here is intentional.  Throwing an exception would bring the app down, but there is no real
            // benefit anyway as there is nothing the app can do with this exception.  So just log it and move on...   
            LogEntry logEntry = new LogEntry("exception caught during notify", new List<string>() { "Configuration" }, new Dictionary<string, object>() { { "Exception", ex } }, TraceEventType.Error);
            logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Unlike HandleValueChanged, a state of the wrong type does not stop the method, because
    /// configChangeMonitor.Update still runs afterwards. An ObjectDisposedException is ignored
    /// without logging, while other exceptions are logged and swallowed.
    /// </summary>
    private void HandleConfigChanged(object state)
    {

        try
        {
            // state is just each extension of the value changed event args
            var args = state as ValueChangedEventArgs;
            if (args == null)
            {
                // This should NEVER happen!!!  Log the problem...
                LogEntry logEntry = new LogEntry(string.Format("state object error - expected [{0}] - actual [{1}]", typeof(ValueChangedEventArgs), state.GetType()), TraceEventType.Error);
                logger.Log(logEntry);
            }
            else
            {
                base.RaiseNotifyValueChanged(args);
            }

            // Runs after any notification, whether or not the state object was valid.
            configChangeMonitor.Update();
        }
        catch (ObjectDisposedException)
        {
            // the application can dispose of the source before the callback has executed...
        }
        catch (System.Exception ex)
        {
            // Catch all exception handling here is intentional.  Throwing an exception would bring the app down, but there is no real
            // benefit anyway as there is nothing the app can do with this exception.  So just log it and move on...   
            LogEntry logEntry = new LogEntry("exception caught during notify", new List<string>() { "Configuration" }, new Dictionary<string, object>() { { "Exception", ex } }, TraceEventType.Error);
            logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Returns true only when the Class attribute resolves successfully and its flag value contains
    /// the Dynamic bit. A class that combines Dynamic with other flags still matches. A failed
    /// status returns false, and a missing Class result throws a StatusException instead.
    /// </summary>
    private bool HasMatchingAttribute(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context)
    {
        AttributeResult attributeResult;
        bool b = false;
        List<AttributeSpecifier> specifiers = new List<AttributeSpecifier>();
        specifiers.Add(new AttributeSpecifier(AttributeNameEnum.Class));
        EddAttributesSpecifier attSpec = new EddAttributesSpecifier(idedValueItemReferenceIdentifier, specifiers, context);
        // Only the first resolver container is used. Both branches below call First, which throws
        // if the locator returns no containers. The branches differ only in whether the sequence
        // is turned into a list first.
        IEnumerable<AttributeResolverContainer> attResolverContainers = base.GetAttributeResolverLocator().GetAttributeResolvers(attSpec);
        List<AttributeResult> attributeResults = new List<AttributeResult>();
        IList<AttributeResolverContainer> attResolverContainerList = attResolverContainers as IList<AttributeResolverContainer>;
        if (attResolverContainers is IList<AttributeResolverContainer>)
        {
            attributeResults.AddRange(attResolverContainers.First().AttributeResolver.GetAttributes(attResolverContainers.First().EddAttributesSpecifier, context));
        }
        else
        {
            attResolverContainerList = attResolverContainers.ToList<AttributeResolverContainer>();
            attributeResults.AddRange(attResolverContainerList.First().AttributeResolver.GetAttributes(attResolverContainerList.First().EddAttributesSpecifier, context));
        }

        // Null entries and results for any other attribute are skipped, and the first Class result
        // wins.
        attributeResult = attributeResults.FirstOrDefault(r => r != null && r.AttributeName == AttributeNameEnum.Class);
        if (attributeResult == null)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.GenericFailure), "Unexpected null return.");
        }

        if (attributeResult.Status.IsSuccessful)
        {
            // The item class is a flag set, so any class that contains the Dynamic bit matches.
            if (((long)(ClassEnum)attributeResult.Value & (long)ClassEnum.Dynamic) == (long)ClassEnum.Dynamic)
            {
                b = true;
            }
        }
        return b;
    }

    /// <summary>
    /// The return value means refresh required: true on a storage miss, unusable quality or expired
    /// age, and false only when the cached variable can be served. On a storage miss, variable and
    /// quality come back null and timestamp holds the current time.
    /// </summary>
    private bool TryGetCachedValue(CallHandleContext context, IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, out IVariable variable, out DataQuality quality, out DateTime timestamp)
    {
        bool refreshRequired = true;
        uint maxage;
        // Sets the out parameters before the early return on a storage miss, so they are always
        // assigned.
        timestamp = DateTime.UtcNow;
        quality = null;
        refreshRequired = true;
        variable = GetWorkspaceStorage().Get(GetView().SystemId, idedValueItemReferenceIdentifier) as IVariable;
        if (variable == null)
        {
            LogEntry logEntry = new LogEntry(string.Format("Reference {0} not in storage - CACHE MISS", idedValueItemReferenceIdentifier.ToFullString()), new List<string>() { "General", "ParamCache" }, null, TraceEventType.Information);
            logger.Log(logEntry);
            return refreshRequired;
        }
        quality = variable.GetValueAttribute<DataQuality>(ValueAttributeNameEnum.Quality);
        timestamp = variable.GetValueAttribute<DateTime>(ValueAttributeNameEnum.Timestamp);
        // A stored variable without a quality is treated as an error, not as a cache miss.
        if (quality == null)
        {
            throw new NullReferenceException("Quality for cached variable is null");
        }

        if (quality.IsUsable)
        {
            DateTime now = DateTime.UtcNow;
            // The caller's MaxAge is in milliseconds, as the comparison below shows. The device
            // status override comes last, so it wins over both the caller's value and the default.
            maxage = context.Context.MaxAge;
            // The caller's MaxAge applies only to items whose class includes the Dynamic flag.
            // Every other item falls back to the fixed default.
            if (!HasMatchingAttribute(idedValueItemReferenceIdentifier, context))
            {
                maxage = DefaultCallContext.MaxAgeConstant;
            }
            if (idedValueItemReferenceIdentifier.ValueAccessKeyEquals(Constants.HartDeviceStatusRefId))
            {
                maxage = configurationSettings.DeviceStatusMaxAge;
            }
            var timeSinceLastGet = now - timestamp;
            // The comparison is strict. With maxage 2000, an entry 2000 ms old is still fresh,
            // while one 2500 ms old is a miss and is refreshed.
            if (timeSinceLastGet.TotalMilliseconds > maxage)
            {
                LogEntry logEntry = new LogEntry(string.Format("Reference {0} out of date], MaxAge[{1}] - CACHE MISS", idedValueItemReferenceIdentifier.ToFullString(), maxage), new List<string>() { "General", "ParamCache" }, null, TraceEventType.Information);
                logger.Log(logEntry);
                return refreshRequired;
            }
            refreshRequired = false;
            return refreshRequired;
        }
        LogEntry logEntry2 = new LogEntry(string.Format("Reference {0} not usable - CACHE MISS", idedValueItemReferenceIdentifier.ToFullString()), new List<string>() { "General", "ParamCache" }, new Dictionary<string, object>() { { "Quality", quality } }, TraceEventType.Information);
        logger.Log(logEntry2);
        return refreshRequired;
    }

    /// <summary>
    /// Both referenceIdentifier and callback must be non-null. A fresh cached value completes the
    /// result inside this call, and anything else starts a source read that finishes later.
    /// </summary>
    public override IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        AsyncResult<Value> result;
        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException("referenceIdentifier");
        }
        if (callback == null)
        {
            throw new ArgumentNullException("callback");
        }
        // The result is created before the try block so the disposal handler can still complete
        // it.
        result = new AsyncResult<Value>(callback, state);
        try
        {
            IVariable variable;
            DataQuality dataQuality;
            DateTime dateTime;
            // This code does not check for duplicate gets, but rather expects the downstream datasource to manage it...
            // First let's see if we can check cache...
            if (!TryGetCachedValue(context, referenceIdentifier, out variable, out dataQuality, out dateTime))
            {
                object value = variable.GetValue(referenceIdentifier);
                object cachedValue = value;
                List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> extraValues = null;
                // Get actions may replace value and supply extra values. If they fail, the quality
                // becomes FailedToExecuteVariableRefreshAction but keeps the previous additional
                // information.
                if (!actionHandler.ExecuteVariableActionsOnAccess(context, null, VariableActionType.Get, WorkspaceHandle, referenceIdentifier, ref value, out extraValues))
                {
                    dataQuality = new DataQuality(QualityEnum.FailedToExecuteVariableRefreshAction, dataQuality.AdditionalInformation);
                }
                else if (base.AreValuesEqual(cachedValue, value))
                {
                    foreach (var extraValue in extraValues)
                    {
                        if (((DdItemReferenceIdentifier)extraValue.Key).ValueAccessKeyEquals(referenceIdentifier))
                        {
                            value = extraValue.Value;
                            dataQuality = new DataQuality(QualityEnum.Good);
                            break;
                        }
                    }
                }
                // For a Bit item, the last key element's ItemId acts as a mask and the result is 1
                // or 0. With mask 4, a raw value of 6 gives 6 & 4 = 4, so 1u, and a raw value of 3
                // gives 0u.
                if (value != null && referenceIdentifier.ResolvedItemType == ItemTypeEnum.Bit)
                {
                    value = (referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(value)) != 0 ? 1u : 0u;
                }
                if (base.IsValueInAllowedRange(referenceIdentifier, context, value))
                {
                    dataQuality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
                }
                // The timestamp pairs the cached time with the current time, and the quality
                // passes through base.ApplyQualityChain before completion.
                Value cacheValue = new Value(value, new Timestamp(dateTime, DateTime.UtcNow), base.ApplyQualityChain(dataQuality, context));
                result.SetAsCompleted(cacheValue, null, true);
                return result;
            }
            // Cache miss: the source read uses the configured default parameter read priority. The
            // tuple carries both the specifier and this result, so GetValueCallback2 can complete
            // the pending operation.
            GetSourceValueSpecifier specifier = new GetSourceValueSpecifier(GetView().SystemId, referenceIdentifier, configurationSettings.DefaultParameterReadPriority, context, true);
            DataSource.BeginGetSourceValue(specifier, context, GetValueCallback2, new Tuple<GetSourceValueSpecifier, IAsyncResult>(specifier, result));
        }
        catch (ObjectDisposedException)
        {
            // A disposal during the read does not throw. It completes the result with a null value
            // and ShuttingDown quality.
            Value shuttingDownValue = new Value(null, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality(QualityEnum.ShuttingDown));
            result.SetAsCompleted(shuttingDownValue, null, true);
        }
        // On the source-read path this result is still pending when returned.
        return result;
    }

    /// <summary>
    /// Delegates straight to BeginGetValue, so its behaviour and argument checks are identical
    /// here.
    /// </summary>
    public override IAsyncResult BeginGetValueWithoutPendingQuality(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        return BeginGetValue(referenceIdentifier, context, callback, state);
    }
}

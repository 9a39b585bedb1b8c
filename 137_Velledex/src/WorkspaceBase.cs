using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
///     Contains common functionality for both root and sub workspaces.
/// </summary>
public abstract class WorkspaceBase : IWorkspace, IDataNotification, IDisposable
{
    #region Fields

    private IDataSource dataSource;
    private IEddService eddService;
    private WorkspaceIdentifier.WorkspaceHandle workspaceHandle;
    private IView view;

    #endregion

    #region Properties

    protected readonly IDefaultValueResolver defaultValueResolver;
    protected readonly ILogger logger;
    protected readonly IConfigurationSettings configurationSettings;
    private IWorkspaceStorage storage;

    private IAttributeResolverLocator attributeResolverLocator;
    private static uint _wsCount = 0;

    public IDataSource DataSource
    {
        get
        {
            return dataSource;
        }
        private set
        {
            dataSource = value;
        }
    }

    protected IEddService GetEddService()
    {
        return eddService;
    }

    private void SetEddService(IEddService value)
    {
        eddService = value;
    }

    public WorkspaceIdentifier.WorkspaceHandle WorkspaceHandle
    {
        get
        {
            return workspaceHandle;
        }
        private set
        {
            workspaceHandle = value;
        }
    }

    protected IView GetView()
    {
        return view;
    }

    private void SetView(IView value)
    {
        view = value;
    }

    protected IWorkspaceStorage GetWorkspaceStorage()
    {
        return storage;
    }

    protected void SetWorkspaceStorage(IWorkspaceStorage value)
    {
        storage = value;
    }

    protected IAttributeResolverLocator GetAttributeResolverLocator()
    {
        return attributeResolverLocator;
    }

    protected void SetAttributeResolverLocator(IAttributeResolverLocator value)
    {
        attributeResolverLocator = value;
    }

    protected readonly ICallContextManager callContextManager;
    private readonly ICircularDependencyChecker circularDependencyChecker;
    protected readonly IActionHandler actionHandler;

    #endregion

    #region Events

    public event Action<ValueChangedEventArgs> NotifyValueChanged;

    public event Action<ValueChangedEventArgs> NotifyValueWritten;

    #endregion

    #region Abstract members

    protected abstract DataQuality ResolveQuality(DataQuality quality, IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context);

    public abstract void OnNotifyValueChanged(ValueChangedEventArgs args);

    public abstract void OnNotifyValueWritten(ValueChangedEventArgs args);

    public abstract IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state);

    public abstract IAsyncResult BeginGetValueWithoutPendingQuality(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state);

    public abstract IEnumerable<ValueAttributeResult> GetValueAttributes(IdedValueItemReferenceIdentifier referenceIdentifier, IEnumerable<ValueAttributeSpecifier> attributeList, CallHandleContext context);

    #endregion

    #region Constructors

    protected WorkspaceBase(
        IDataSource dataSource,
        IEddService eddService,
        IView view,
        IDefaultValueResolver defaultValueResolver,
        ILogger logger,
        IConfigurationSettings configurationSettings,
        IWorkspaceStorage storage,
        IAttributeResolverLocator attributeResolverLocator,
        ICallContextManager callContextManager,
        ICircularDependencyChecker circularDependencyChecker,
        WorkspaceIdentifier.WorkspaceId workspaceId,
        IActionHandler actionHandler )
    {
        if (configurationSettings == null)
        {
            throw new ArgumentNullException("configurationSettings");
        }
        if (dataSource == null)
        {
            throw new ArgumentNullException("dataSource");
        }
        if (eddService == null)
        {
            throw new ArgumentNullException("eddService");
        }
        if (defaultValueResolver == null)
        {
            throw new ArgumentNullException("defaultValueResolver");
        }
        if (view == null)
        {
            throw new ArgumentNullException("view");
        }
        if (storage == null)
        {
            throw new ArgumentNullException("storage");
        }
        if (attributeResolverLocator == null)
        {
            throw new ArgumentNullException("attributeResolverLocator");
        }
        if (callContextManager == null)
        {
            throw new ArgumentNullException("callContextManager");
        }
        if (circularDependencyChecker == null)
        {
            throw new ArgumentNullException("circularDependencyChecker");
        }
        if (actionHandler == null )
        {
            throw new ArgumentNullException("actionHandler");
        }

        SetAttributeResolverLocator(attributeResolverLocator);
        SetWorkspaceStorage(storage);
        DataSource = dataSource;
        SetEddService(eddService);
        this.defaultValueResolver = defaultValueResolver;
        this.logger = logger;
        this.configurationSettings = configurationSettings;
        // Handles are numbered from a static counter shared by every workspace type. The increment
        // is not atomic, so workspaces built concurrently may receive the same number.
        WorkspaceHandle = new WorkspaceIdentifier.WorkspaceHandle(_wsCount++, workspaceId);
        SetView(view);
        // The data source is subscribed here and unsubscribed in Dispose; the workspace disposes
        // the data source it was given, unless that is the device workspace, which outlives it.
        DataSource.NotifyValueChanged += OnNotifyValueChanged;
        DataSource.NotifyValueWritten += OnNotifyValueWritten;
        this.callContextManager = callContextManager;
        this.circularDependencyChecker = circularDependencyChecker;
        this.actionHandler = actionHandler;

        LogEntry wsLogEntry = new LogEntry(string.Format("{0} created", GetType().Name), new List<string>() { "General", "LifetimeManagement" }, null, TraceEventType.Information);
        logger.Log(wsLogEntry);
    }

    #endregion

    public virtual void Dispose()
    {
        DataSource.NotifyValueChanged -= OnNotifyValueChanged;
        DataSource.NotifyValueWritten -= OnNotifyValueWritten;
        if (!(DataSource is IDeviceWorkspace)) ((IDisposable)DataSource).Dispose();
    }

    #region Workspace Value handling

    /// <summary>
    /// Creates a value from the default value delivered by the default value resolver.
    /// The default value does not need to have the same data type as the requested value.
    /// </summary>
    /// <param name="referenceIdentifier">Represents the identifier of the requested value</param>
    /// <param name="context">The context of the call</param>
    /// <param name="primaryQuality">The quality information to keep as additional information of the default quality</param>
    /// <param name="resolveItemQuality">True to resolve the quality for the item, false to apply the quality chain only</param>
    /// <param name="value">The value that this method creates</param>
    /// <returns>The exception if one occurred, else null.</returns>
    protected Exception ResolveDefaultValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, object primaryQuality, bool resolveItemQuality, out Value value)
    {
        Timestamp timestamp = null;
        object data = null;
        DataQuality primaryDataQuality = null;

        Exception exceptionOccurred = null;
        value = null;
        // The recorder tracks the chain of defaulting requests in this call context, so that a
        // default depending on itself can be detected.
        IDependencyRecorder callContextSpecificRecorder = this.callContextManager.GetCallContext(context.CallHandle).DependencyRecorder;
        // Every start recorded here has a matching end in the finally block, even on exceptions,
        // to keep the recorder balanced.
        callContextSpecificRecorder.RecordDefaultingStart(referenceIdentifier);
        try
        {
            // Checking whether any circular dependencies occured.
            if (circularDependencyChecker.CheckForDefaultingRecordCircularDependency(callContextSpecificRecorder))
            {
                exceptionOccurred = new StatusException(new Status(StatusCodes.ConfigurationStatusCode.DependencyCycle, StatusType.Informative, false));
            }
            else
            {
                DefaultValue resolvedDefaultValue = this.defaultValueResolver.GetDefaultValue(referenceIdentifier, context);

                // Defaulted values are stamped with the current time for both timestamps.
                timestamp = new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
                data = resolvedDefaultValue.Data;
                // The reason the real value was not used, either a status or the source quality,
                // is kept as the additional information of the default quality.
                primaryDataQuality = new DataQuality(resolvedDefaultValue.Quality.Quality, primaryQuality, QualityEnum.Good);

                DataQuality finalQuality = resolveItemQuality
                    ? this.ResolveQuality(primaryDataQuality, referenceIdentifier, context)
                    : this.ApplyQualityChain(primaryDataQuality, context);

                value = new Value(data, timestamp, finalQuality);
            }
        }
        catch (ObjectDisposedException)
        {
            // There is no need to bother about the workspace when it is not referenced for anything.
        }
        catch (StatusException e)
        {
            exceptionOccurred = e;
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("Unhandled exception occurred in DefaultValue().",
                new List<string> { "General", "ConfigurationManager" },
                null,
                TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            if (this.logger.ShouldLog(logEntry))
            {
                this.logger.Log(logEntry);
            }
            exceptionOccurred = e;
        }
        finally
        {
            callContextSpecificRecorder.RecordDefaultingEnd(referenceIdentifier);
        }
        return exceptionOccurred;
    }

    protected void GetValueCallback2(IAsyncResult ar)
    {
        Timestamp timestamp = null;
        object data = null;
        DataQuality dataQuality = null;
        Value valueTemp = null;
        object primaryDataQuality = null;
        Exception exceptionOccured;

        // The AsyncState must be the tuple built when the read began: the original specifier and
        // the outer AsyncResult<Value> that the caller waits on.
        var stateObj = (Tuple<GetSourceValueSpecifier, IAsyncResult>)(ar.AsyncState);
        var outerAsyncResult = (AsyncResult<Value>)stateObj.Item2;

        try
        {
            GetSourceValueResult endGetSourceValueResult = this.EndGetSourceValue(ar);

            if (!endGetSourceValueResult.Status.IsSuccessful)
            {
                primaryDataQuality = endGetSourceValueResult.Status;
            }
            else
            {
                SourceValue sourceValue = endGetSourceValueResult.Value;
                primaryDataQuality = sourceValue.Quality;

                if (sourceValue.Data != null)
                {
                    timestamp = new Timestamp(sourceValue.Timestamp, DateTime.UtcNow);
                    data = sourceValue.Data;
                    dataQuality = this.ResolveQuality(sourceValue.Quality, stateObj.Item1.ReferenceIdentifier, stateObj.Item1.Context);

                    // IsValueInAllowedRange returns true when the value lies outside every min/max
                    // range, so true marks the value OutOfRange.
                    if (this.IsValueInAllowedRange(stateObj.Item1.ReferenceIdentifier, stateObj.Item1.Context, data))
                    {
                        dataQuality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
                    }

                    valueTemp = new Value(data, timestamp, dataQuality);
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // A disposed object ends the read with a null, OutOfService value, so no default value
            // is resolved for it.
            valueTemp = new Value(null, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality(QualityEnum.OutOfService, null, QualityEnum.Good));
        }
        catch (StatusException e)
        {
            primaryDataQuality = e.Status;
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("Unhandled exception occurred in GetValueCallback().",
                new List<string> { "General", "ConfigurationManager" },
                null,
                TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            if (this.logger.ShouldLog(logEntry))
            {
                this.logger.Log(logEntry);
            }
            primaryDataQuality = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InputParameterValueUnacceptable);
        }

        // This second stage always runs, even after a failed read. It supplies a default value
        // when needed, runs the on-access actions and marks range violations, so that every
        // request completes exactly once at the end.
        exceptionOccured = null;
        try
        {
            // A null value here means the device read failed, returned no data or threw a
            // StatusException. In each case the default value is used, and the failure reason
            // rides along as primaryDataQuality.
            if (valueTemp == null)
            {
                // Passing true resolves the item-specific quality instead of applying only the
                // quality chain.
                exceptionOccured = this.ResolveDefaultValue(stateObj.Item1.ReferenceIdentifier, stateObj.Item1.Context, primaryDataQuality, true, out valueTemp);
            }

            object currentData = null;
            if (valueTemp != null)
            {
                currentData = valueTemp.Data;
            }
            object originalData = currentData;

            // The timestamp comes from the value read or defaulted, so actions that change the
            // data do not move its timestamp.
            Timestamp actionTimestamp = valueTemp != null
                ? valueTemp.Timestamp
                : new Timestamp(DateTime.UtcNow, DateTime.UtcNow);

            DataQuality actionQuality;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> actionRefVals;

            if (this.actionHandler.ExecuteVariableActionsOnAccess(
                    stateObj.Item1.Context,
                    null,
                    VariableActionType.Access,
                    this.WorkspaceHandle,
                    stateObj.Item1.ReferenceIdentifier,
                    ref currentData,
                    out actionRefVals))
            {
                actionQuality = valueTemp != null
                    ? valueTemp.Quality
                    : new DataQuality(QualityEnum.Good, null, QualityEnum.Good);

                // If the actions did not change the value itself, take it from the values the actions reported.
                if (this.AreValuesEqual(originalData, currentData))
                {
                    foreach (KeyValuePair<IdedValueItemReferenceIdentifier, object> actionRefVal in actionRefVals)
                    {
                        if (((DdItemReferenceIdentifier)actionRefVal.Key).ValueAccessKeyEquals((DdItemReferenceIdentifier)stateObj.Item1.ReferenceIdentifier))
                        {
                            currentData = actionRefVal.Value;
                            // A value taken from the action results gets a fresh quality with no
                            // additional information, which replaces any quality carried over from
                            // the source or the default.
                            actionQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                            break;
                        }
                    }
                }
            }
            else
            {
                // When the actions fail, the data stays as it was read, but the quality becomes
                // ActionExecutionFailed, and the earlier additional information is kept as its
                // secondary detail.
                actionQuality = new DataQuality(
                    QualityEnum.FailedToExecuteVariableRefreshAction,
                    valueTemp != null ? valueTemp.Quality.AdditionalInformation : null,
                    QualityEnum.Good);
            }

            // A bit enumeration item only reports whether its bit is set.
            if (currentData != null
                && ((DdItemReferenceIdentifier)stateObj.Item1.ReferenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
            {
                // The last key element's item id acts as the bit mask. For example, with mask
                // 0x04, data 6 reports 1 and data 9 reports 0.
                bool isBitSet = (stateObj.Item1.ReferenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(currentData)) != 0;
                // The boxed value is always a uint, so later comparisons and range checks see 0u
                // or 1u rather than the raw enumeration value.
                currentData = isBitSet ? 1u : 0u;
            }

            if (this.IsValueInAllowedRange(stateObj.Item1.ReferenceIdentifier, stateObj.Item1.Context, currentData))
            {
                actionQuality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
            }

            valueTemp = new Value(currentData, actionTimestamp, actionQuality);
        }
        catch (ObjectDisposedException)
        {
            // A disposed object during defaulting or actions overrides any value built so far with
            // a null, OutOfService value.
            valueTemp = new Value(null, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality(QualityEnum.OutOfService, null, QualityEnum.Good));
        }
        catch (Exception e)
        {
            exceptionOccured = e;
            LogEntry logEntry = new LogEntry("Unhandled exception occurred in Workspace.GetValueCallback() - Fetching Default Value or running Actions.",
                new List<string> { "General", "ConfigurationManager" },
                null,
                TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            logEntry.ExtendedProperties.Add("ReferenceIdentifier", stateObj.Item1.ReferenceIdentifier);
            this.logger.Log(logEntry);
        }

        // Completion is reported exactly once, and with completedSynchronously false because this
        // runs on the data source's callback. A non-null exception here is raised to the caller by
        // EndInvoke.
        outerAsyncResult.SetAsCompleted(valueTemp, exceptionOccured, false);
    }

    public void BeginGetArrayOrListValue(IdedNonValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        var outerAsyncResult = new AsyncResult<Value>(callback, state);
        try
        {
            this.GetArrayOrListInfo(referenceIdentifier, context, outerAsyncResult, state);
        }
        catch (StatusException e)
        {
            LogEntry logEntry = new LogEntry("Status Exceptiong Getting Array/List Info",
                                          new List<string> { "General", "ConfigurationManager" },
                                          null,
                                          TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            logEntry.ExtendedProperties.Add("Status", e.Status);
            logEntry.ExtendedProperties.Add("ReferenceIdentifier", referenceIdentifier);

            if (this.logger.ShouldLog(logEntry))
            {
                this.logger.Log(logEntry);
            }

            outerAsyncResult.SetAsCompleted(null, e, true);
        }
    }

    private void GetArrayOrListInfo(IdedNonValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncResult<Value> outerAsyncResult, object state)
    {
        // The bounds and element type are read before the try block, so a StatusException from
        // them reaches BeginGetArrayOrListValue, which completes the request with that error.
        uint lowerIndexBound = GetLowerIndexBound(referenceIdentifier, context);
        uint upperIndexBound = GetUpperIndexBound(referenceIdentifier, context);
        VariableTypeEnum finalVariableType = (VariableTypeEnum)GetAttributeValue(referenceIdentifier, context, AttributeNameEnum.VariableType);
        List<Value> resultValues = new List<Value>();

        DataQuality quality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
        Exception exception = null;
        try
        {
            for (uint index = 0; index < lowerIndexBound; index++)
            {
                Value valueByIndex = GetValueByIndex(upperIndexBound, index, referenceIdentifier, context);

                resultValues.Add(valueByIndex);
            }
        }
        catch (Exception e)
        {
            exception = e;
            quality = new DataQuality(QualityEnum.InvalidConversionInProgress,
                new Status(StatusCodes.ConfigurationStatusCode.InputParameterValueUnacceptable, StatusType.Informative, false),
                QualityEnum.Good);
            resultValues.Clear();
        }
        finally
        {
            var timestamp = new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
            var value = new Value(
                                    new TypedValues(
                                                    finalVariableType,
                                                    resultValues),
                                    timestamp,
                                    quality);

            outerAsyncResult.SetAsCompleted(value, exception, true);
        }
    }

    private Value GetValueByIndex(UInt32 upperIndexBound, UInt32 index, IdedNonValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        IdedValueItemReferenceIdentifier idrr = new ReferenceIdentifierBuilder().CreateIndexVariable((DdItemReferenceIdentifier)referenceIdentifier, index, upperIndexBound);
        // The element read is waited on synchronously through EndGetValue, so the callback passed
        // here does nothing.
        IAsyncResult asyncResut = this.BeginGetValueWithoutPendingQuality(idrr, context, asyncResult => { }, null);
        return this.EndGetValue(asyncResut);
    }

    private uint GetUpperIndexBound(IdedNonValueItemReferenceIdentifier arrayReferenceIdentifier, CallHandleContext context)
    {
        object attributeValue = this.GetAttributeValue(arrayReferenceIdentifier, context, AttributeNameEnum.IndexItemArray);

        // The IndexItemArray attribute must be a uint; any other type means the information is not
        // available.
        if (!(attributeValue is uint))
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.RequestedInformationNotAvailable));
        }

        return (uint)attributeValue;
    }

    private uint GetLowerIndexBound(IdedNonValueItemReferenceIdentifier idrr, CallHandleContext context)
    {
        // Arrays take their bound from the MemberId attribute, and other containers from the
        // FirstIndex attribute.
        AttributeNameEnum attributeName = ((DdItemReferenceIdentifier)idrr).ResolvedItemType == ItemTypeEnum.Array
            ? AttributeNameEnum.MemberId
            : AttributeNameEnum.First;

        var retuyrnObject = GetAttributeValue(idrr, context, attributeName);

        if (retuyrnObject is uint)
        {
            return Convert.ToUInt32(retuyrnObject);
        }

        // A single-entry list of uint values is accepted as a plain bound.
        if (retuyrnObject is List<uint>)
        {
            var result = (List<uint>)retuyrnObject;

            if (result.Count() > 1)
            {
                throw new NotImplementedException("Nested arrays/lists not implemented yet");
            }

            return result[0];
        }

        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.RequestedInformationNotAvailable));
    }

    /// <summary>
    /// Returns the value of the given attribute of the given reference identifier.
    /// </summary>
    /// <param name="referenceIdentifierForAttribute">Array or list to be analyzed</param>
    /// <param name="context">The context of the call</param>
    /// <param name="attribute">Which attribute should be retrieved</param>
    /// <returns>The value of the attribute given as parameter</returns>
    private object GetAttributeValue(IdedNonValueItemReferenceIdentifier referenceIdentifierForAttribute, CallHandleContext context, AttributeNameEnum attribute)
    {
        var attributeSpecifier = new[] { new AttributeSpecifier(attribute) };
        EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier((DdItemReferenceIdentifier)referenceIdentifierForAttribute, attributeSpecifier, context);
        // Only the first resolver that the locator returns is asked for the attribute.
        AttributeResolverContainer attributeResolverContainer = GetAttributeResolverLocator().GetAttributeResolvers(eddAttributesSpecifier).FirstOrDefault();
        if (attributeResolverContainer == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.RequestedInformationInvalid));
        }

        AttributeResult result = attributeResolverContainer.AttributeResolver.GetAttributes(eddAttributesSpecifier, context).FirstOrDefault();
        if (result == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.MissingRequiredObjectAttribute));
        }

        if (!result.Status.IsSuccessful)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.MissingRequiredObjectAttribute, result.Status));
        }

        return result.Value;
    }

    /// <summary>
    /// Processes result of asynchronous getting value.
    /// </summary>
    /// <param name="asyncResult">potentially result of asynchronous value getting.</param>
    /// <returns> The resultant value.</returns>
    public Value EndGetValue(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException("asyncResult");
        }

        // The type check rejects foreign IAsyncResult instances with a status code before
        // EndInvoke is called.
        var result = asyncResult as AsyncResult<Value>;
        if (!(asyncResult is AsyncResult<Value>))
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InputParameterTypeUnacceptable));
        }
        return result.EndInvoke();
    }

    #endregion


    #region SendCmdRequest handling

    private void BuildSendSourceRequestCallback(IAsyncResult ar)
    {
        // The AsyncState is the workspace's own AsyncResult, passed in by BeginSendSourceRequest.
        var ownAsyncResult = (AsyncResult<SendCommRequestSourceValueResult>)ar.AsyncState;
        try
        {
            SendCommRequestSourceValueResult endResult = this.DataSource.EndSendSourceRequest(ar);

            ownAsyncResult.SetAsCompleted(endResult, null, false);
        }
        catch (Exception e)
        {
            // Data source errors are forwarded to the caller, who sees them when calling
            // EndSendSourceRequest.
            ownAsyncResult.SetAsCompleted(null, e, false);
        }
    }

    /// <summary>
    /// BeginSendSourceRequest begins the processing of the request by the DataSource object. The data source object
    /// is expected to use this call as a trigger to prepare and send the appropriate request.
    /// </summary>
    /// <param name="requestPayload">
    ///     The structure provides is a combination of service payload and SloveAndResponsePayloads
    ///     for DD Read/Write method.
    /// </param>
    /// <param name="context">The CallHandleContext identifying the FDI API method call to the UIP</param>
    /// <param name="callback">
    ///     The callback method that is called when the request has been completed by the DataSource
    ///     object.
    /// </param>
    /// <param name="state">The asynchronous object state required by the APM pattern.</param>
    /// <returns>
    ///     The IAsyncResult object which maintains state between the time of the call and when the request
    ///     is complete and the callback called.
    /// </returns>
    public IAsyncResult BeginSendSourceRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, object state)
    {
        if (requestPayload == null)
        {
            throw new ArgumentNullException("requestPayload");
        }

        if (callback == null)
        {
            throw new ArgumentNullException("callback");
        }

        AsyncResult<SendCommRequestSourceValueResult> workspaceAsyncResult = new AsyncResult<SendCommRequestSourceValueResult>(callback, state);

        this.DataSource.BeginSendSourceRequest(requestPayload, context, this.BuildSendSourceRequestCallback, workspaceAsyncResult);
        return workspaceAsyncResult;
    }

    public SendCommRequestSourceValueResult EndSendSourceRequest(IAsyncResult ar)
    {
        AsyncResult<SendCommRequestSourceValueResult> asyncResult = ar as AsyncResult<SendCommRequestSourceValueResult>;

        // An IAsyncResult of any other type yields null instead of an exception.
        if (asyncResult != null)
        {
            return asyncResult.EndInvoke();
        }

        return null;
    }

    private void BuildSendSourceRawRequestCallback(IAsyncResult ar)
    {
        var ownAsyncResult = (AsyncResult<SendRequestResult>)ar.AsyncState;
        try
        {
            SendRequestResult endResult = this.DataSource.EndSendSourceRawRequest(ar);

            ownAsyncResult.SetAsCompleted(endResult, null, false);
        }
        catch (Exception e)
        {
            ownAsyncResult.SetAsCompleted(null, e, false);
        }
    }

    /// <summary>
    /// BeginSendSourceRawRequest begins the processing of the request by the DataSource object. The data source object
    /// is expected to use this call as a trigger to prepare and send the appropriate request.
    /// </summary>
    /// <param name="request">The structure provides the communication request</param>
    /// <param name="context">The CallHandleContext identifying the FDI API method call to the UIP</param>
    /// <param name="callback">
    /// The callback method that is called when the request has been completed by the DataSource object.
    /// </param>
    /// <param name="state">The asynchronous object state required by the APM pattern.</param>
    /// <returns>
    /// The IAsyncResult object which maintains state between the time of the call and when the request
    /// is complete and the callback called.
    /// </returns>
    public IAsyncResult BeginSendSourceRawRequest(RequestBase request, CallHandleContext context, AsyncCallback callback, object state)
    {
        if (request == null)
        {
            throw new ArgumentNullException("request");
        }

        if (callback == null)
        {
            throw new ArgumentNullException("callback");
        }

        AsyncResult<SendRequestResult> workspaceAsyncResult = new AsyncResult<SendRequestResult>(callback, state);

        this.DataSource.BeginSendSourceRawRequest(request, context, this.BuildSendSourceRawRequestCallback, workspaceAsyncResult);
        return workspaceAsyncResult;
    }

    public SendRequestResult EndSendSourceRawRequest(IAsyncResult ar)
    {
        AsyncResult<SendRequestResult> asyncResult = ar as AsyncResult<SendRequestResult>;

        if (asyncResult != null)
        {
            return asyncResult.EndInvoke();
        }
        return null;
    }

    /// <summary>
    /// BeginSendRequest begins the processing of the request by the DataSource object. The data source object
    /// is expected to use this call as a trigger to prepare and send the appropriate request.
    /// </summary>
    /// <param name="requestPayload">The structure provides the communication request</param>
    /// <param name="context">The CallHandleContext identifying the FDI API method call to the UIP</param>
    /// <param name="callback">
    ///     The callback method that is called when the request has been completed by the DataSource
    ///     object.
    /// </param>
    /// <param name="state">The asynchronous object state required by the APM pattern.</param>
    /// <returns>
    ///     The IAsyncResult object which maintains state between the time of the call and when the request
    ///     is complete and the callback called.
    /// </returns>
    public IAsyncResult BeginSendRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, object state)
    {
        if (requestPayload == null)
        {
            throw new ArgumentNullException("requestPayload");
        }

        if (callback == null)
        {
            throw new ArgumentNullException("callback");
        }

        AsyncResult<SendCommRequestResult> workspaceAsyncResult = new AsyncResult<SendCommRequestResult>(callback, state);

        // The context travels with the outer result so that the callback can find the call context
        // for defaulting and translation.
        var parametersTuple = new Tuple<CallHandleContext, System.IAsyncResult>(context, workspaceAsyncResult);

        this.DataSource.BeginSendSourceRequest(requestPayload, context, this.SendRequestCallback, parametersTuple);
        return workspaceAsyncResult;
    }

    /// <summary>
    /// Processes result of asynchronous Value Request.
    /// </summary>
    /// <param name="ar">The result of the asynchronous request.</param>
    /// <returns>The result of the value request.</returns>
    public SendCommRequestResult EndSendRequest(IAsyncResult ar)
    {
        AsyncResult<SendCommRequestResult> asyncResult = ar as AsyncResult<SendCommRequestResult>;

        if (asyncResult != null)
        {
            return asyncResult.EndInvoke();
        }
        return null;
    }

    /// <summary>
    /// BeginSendRawRequest begins the processing of the request by the DataSource object. The data source object
    /// is expected to use this call as a trigger to prepare and send the appropriate request.
    /// </summary>
    /// <param name="request">The structure provides the communication request</param>
    /// <param name="context">The CallHandleContext identifying the FDI API method call to the UIP</param>
    /// <param name="callback">
    ///     The callback method that is called when the request has been completed by the DataSource
    ///     object.
    /// </param>
    /// <param name="state">The asynchronous object state required by the APM pattern.</param>
    /// <returns>
    ///     The IAsyncResult object which maintains state between the time of the call and when the request
    ///     is complete and the callback called.
    /// </returns>
    public IAsyncResult BeginSendRawRequest(RequestBase request, CallHandleContext context, AsyncCallback callback, object state)
    {
        if (request == null)
        {
            throw new ArgumentNullException("request");
        }

        if (callback == null)
        {
            throw new ArgumentNullException("callback");
        }

        AsyncResult<SendRequestResult> workspaceAsyncResult = new AsyncResult<SendRequestResult>(callback, state);

        this.DataSource.BeginSendSourceRawRequest(request, context, this.SendRawRequestCallback, workspaceAsyncResult);
        return workspaceAsyncResult;
    }

    /// <summary>
    /// Processes result of asynchronous send raw request.
    /// </summary>
    /// <param name="ar">The result of the asynchronous request.</param>
    /// <returns>The result of the send raw request.</returns>
    public SendRequestResult EndSendRawRequest(IAsyncResult ar)
    {
        AsyncResult<SendRequestResult> asyncResult = ar as AsyncResult<SendRequestResult>;

        if (asyncResult != null)
        {
            return asyncResult.EndInvoke();
        }
        return null;
    }

    private void SendRawRequestCallback(IAsyncResult ar)
    {
        var ownAsyncResult = (AsyncResult<SendRequestResult>)ar.AsyncState;
        SendRequestResult endResult = null;
        try
        {
            endResult = this.DataSource.EndSendSourceRawRequest(ar);
        }
        catch (StatusException e)
        {
            // Errors become a failed SendRequestResult instead of an exception, so
            // EndSendRawRequest returns a result with the status.
            endResult = new SendRequestResult(this.GetView().SystemId, e.Status, null);
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("Unhandled exception occurred in SendRawRequestCallback().",
                new List<string> { "General", "ConfigurationManager" },
                null,
                TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            if (this.logger.ShouldLog(logEntry))
            {
                this.logger.Log(logEntry);
            }
            var status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InputParameterValueUnacceptable);

            endResult = new SendRequestResult(this.GetView().SystemId, status, null);
        }
        finally
        {
            // The request always completes with a result and never with an exception.
            ownAsyncResult.SetAsCompleted(endResult, null, false);
        }
    }

    private void SendRequestCallback(IAsyncResult ar)
    {
        SendCommRequestResult commandResult;
        Tuple<CallHandleContext, System.IAsyncResult> stateObj = (Tuple<CallHandleContext, System.IAsyncResult>)ar.AsyncState;
        AsyncResult<SendCommRequestResult> outerAsyncResult = (AsyncResult<SendCommRequestResult>)stateObj.Item2;
        var currentContext = this.callContextManager.GetCallContext(stateObj.Item1.CallHandle);
        // An exception from the data source here ends the outer request with that error.
        SendCommRequestSourceValueResult tempResult;
        try
        {
            tempResult = this.DataSource.EndSendSourceRequest(ar);
        }
        catch (Exception e)
        {
            outerAsyncResult.SetAsCompleted(null, e, false);
            return;
        }

        List<CommRequestResult> replyParameterReferencedValues = null;
        // A null reply list is passed on as null, not as an empty list.
        if (tempResult.ReplyParameterSourceValues != null)
        {
            replyParameterReferencedValues = new List<CommRequestResult>();

            IEnumerator<CommRequestSourceValueResult> itr = tempResult.ReplyParameterSourceValues.GetEnumerator();
            try
            {
                while (itr.MoveNext())
                {
                    CommRequestSourceValueResult currentReplyParameterSourceResult = itr.Current;

                    Value value = null;
                    object primaryQuality = null;
                    try
                    {
                        SourceValue sourceValue = currentReplyParameterSourceResult.SourceValue;

                        // The quality chain is applied with translated device response texts
                        // before the value is built or defaulted.
                        DataQuality primaryDataQuality = this.ApplyQualityChain(sourceValue.Quality, currentContext.Context);
                        primaryQuality = primaryDataQuality;

                        if (sourceValue.Data != null)
                        {
                            Timestamp timestamp = new Timestamp(sourceValue.Timestamp, DateTime.UtcNow);
                            value = new Value(sourceValue.Data, timestamp, primaryDataQuality);
                        }
                    }
                    catch (StatusException e)
                    {
                        primaryQuality = e.Status;
                    }
                    catch (Exception e)
                    {
                        LogEntry logEntry = new LogEntry("Unhandled exception occurred in SendRequestCallback().",
                            new List<string> { "General", "ConfigurationManager" },
                            null,
                            TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Exception", e);
                        if (this.logger.ShouldLog(logEntry))
                        {
                            this.logger.Log(logEntry);
                        }
                        primaryQuality = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InputParameterValueUnacceptable);
                    }

                    // A reply parameter without data, or one that failed, falls back to its
                    // default value.
                    if (value == null)
                    {
                        Exception exceptionOccured = this.ResolveDefaultValue((IdedValueItemReferenceIdentifier)currentReplyParameterSourceResult.ReferenceIdentifier, currentContext.Context, primaryQuality, true, out value);
                        // The first defaulting error ends the whole request with that error, and
                        // any replies gathered so far are dropped.
                        if (exceptionOccured != null)
                        {
                            outerAsyncResult.SetAsCompleted(null, exceptionOccured, false);
                            return;
                        }
                    }

                    replyParameterReferencedValues.Add(new CommRequestResult(currentReplyParameterSourceResult.ReferenceIdentifier, value));
                }
            }
            finally
            {
                // The enumerator is disposed even on the early return.
                itr.Dispose();
            }
        }

        commandResult = new SendCommRequestResult(tempResult.Status, replyParameterReferencedValues);

        outerAsyncResult.SetAsCompleted(commandResult, null, false);
    }

    public GetSourceValueResult EndGetSourceValue(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException("asyncResult");
        }

        AsyncResult<GetSourceValueResult> result = asyncResult as AsyncResult<GetSourceValueResult>;
        if (!(asyncResult is AsyncResult<GetSourceValueResult>))
        {
            this.logger.Log(new LogEntry(
                "Workspace.EndGetSourceValue() is throwing an incorrect Argument exception",
                new List<string> { "General", "LifetimeManagement" },
                TraceEventType.Error));

            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InputParameterTypeUnacceptable));
        }

        return result.EndInvoke();
    }

    #endregion

    protected void RaiseValuesWritten(IEnumerable<IdentifiedValue> identifiedValues, SystemId systemId, CallHandleContext context)
    {
        // One notification carries every written value. Each value is stamped with the current
        // time and given a quality of None.
        var valueChangedEventArgs = new ValueChangedEventArgs(systemId, false);

        foreach (var identifiedValue in identifiedValues)
        {
            valueChangedEventArgs.ValueList.Add(new ValueChange(
                                    identifiedValue.ReferenceIdentifier,
                                    this.WorkspaceHandle,
                                    "ParameterValue",
                                    new SourceValue(
                                                        identifiedValue.Value,
                                                        new DataQuality(QualityEnum.Good, null, QualityEnum.Good),
                                                        DateTime.UtcNow),
                                    context));
        }

        this.RaiseNotifyValueChanged(valueChangedEventArgs);
    }

    /// <summary>
    /// Determines whether the value of the given reference identifier is defined by the published or pushed class.
    /// </summary>
    protected bool IsDefinedInAnyClass(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        // Check if the value is published
        if (this.GetEddService().IsThisClassDefined(referenceIdentifier, context, ClassEnum.Published))
        {
            return true;
        }

        // Check if the value is pushed
        return this.GetEddService().IsThisClassDefined(referenceIdentifier, context, ClassEnum.Pushed);
    }

    /// <summary>
    /// Determines whether the value of the given reference identifier is defined by the published class.
    /// </summary>
    /// <param name="referenceIdentifier">The id referenced identifier.</param>
    /// <param name="context">The context.</param>
    /// <returns>True if the value is defined by the published class, otherwise false.</returns>
    protected bool IsDefinedInClass(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        return this.GetEddService().IsThisClassDefined(referenceIdentifier, context, ClassEnum.Published);
    }

    #region Events

    protected void RaiseNotifyValueChanged(ValueChangedEventArgs args)
    {
        // The event is raised on the calling thread, and handlers run synchronously.
        if (this.NotifyValueChanged != null)
        {
            this.NotifyValueChanged(args);
        }
    }

    protected void RaiseNotifyValueWritten(ValueChangedEventArgs args)
    {
        if (this.NotifyValueWritten != null)
        {
            this.NotifyValueWritten(args);
        }
    }
    #endregion

    /// <summary>
    /// Rebuilds the quality chain with translated device response texts if one of the chained qualities carries a device response status.
    /// </summary>
    protected DataQuality ApplyQualityChain(DataQuality quality, CallHandleContext context)
    {
        // A null quality is returned as null.
        if (quality == null)
        {
            return quality;
        }

        // The chain is walked outer to inner and stacked so it can be rebuilt in the same order.
        // Only the innermost quality, which carries the DeviceResponseStatus, gets translated
        // texts.
        Stack<DataQuality> qualities = new Stack<DataQuality>();
        DataQuality currentQuality = quality;
        while (currentQuality != null)
        {
            qualities.Push(currentQuality);

            DeviceResponseStatus responseStatus = currentQuality.AdditionalInformation as DeviceResponseStatus;
            if (responseStatus != null)
            {
                string description = this.GetEddService().GetStringTranslation(responseStatus.CommandResponseCode.Description, context.Context.LanguageName);
                string help = this.GetEddService().GetStringTranslation(responseStatus.CommandResponseCode.Help, context.Context.LanguageName);

                // The quality popped here is the one carrying the device status. Its translated
                // copy becomes the innermost link of the rebuilt chain.
                DataQuality dataQuality = new DataQuality(
                    qualities.Pop().Quality,
                    new DeviceResponseStatus(
                        new CommandResponseCode(responseStatus.CommandResponseCode.Value, responseStatus.CommandResponseCode.Type, description, help),
                        responseStatus.CommandItemId),
                    QualityEnum.Good);

                // Each outer quality is rewrapped around the rebuilt link. This rebuild drops the
                // secondary qualities of the outer links, which become None.
                while (qualities.Count != 0)
                {
                    dataQuality = new DataQuality(qualities.Pop().Quality, dataQuality, QualityEnum.Good);
                }
                return dataQuality;
            }

            // The walk stops at the first AdditionalInformation that is not a DataQuality, such as
            // a Status.
            currentQuality = currentQuality.AdditionalInformation as DataQuality;
        }

        // A chain with no DeviceResponseStatus is returned unchanged, as the same instance.
        return quality;
    }

    protected bool AreValuesEqual(object valueToTest, object realValue)
    {
        if (valueToTest == null && realValue == null)
        {
            return true;
        }

        // One of them is null - they cannot be equal
        if (valueToTest == null || realValue == null)
        {
            return false;
        }

        // Byte arrays compare by content through their hex strings. When realValue is a byte[],
        // valueToTest must also be a byte[], or this cast throws.
        byte[] realValueBin = realValue as byte[];
        if (realValueBin != null)
        {
            string valueToTestBinAsString = "0x" + BitConverter.ToString((byte[])valueToTest).Replace("-", "");
            string realValueBinAsString = "0x" + BitConverter.ToString(realValueBin).Replace("-", "");

            return valueToTestBinAsString == realValueBinAsString;
        }

        // We try comparing the string representation of these values.
        string valueToTestAsString = valueToTest.ToString();
        string realValueAsString = realValue.ToString();
        return valueToTestAsString == realValueAsString;
    }

    /// <summary>
    /// Returns true if the value of a numeric variable lies outside every min/max range of the variable.
    /// </summary>
    protected bool IsValueInAllowedRange(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, object valueToTest)
    {
        bool result = false;

        // Range checks only happen in the online view; every other view reports in range.
        if (this.GetView().ViewEnum != ViewEnum.Online)
        {
            return result;
        }

        var requestedAttributes = new List<AttributeSpecifier>();
        AttributeSpecifier requestedAttribute = new AttributeSpecifier(AttributeNameEnum.VariableType);
        requestedAttributes.Add(requestedAttribute);
        EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier((DdItemReferenceIdentifier)referenceIdentifier, requestedAttributes, context);
        AttributeResolverContainer attributeResolverContainer = GetAttributeResolverLocator().GetAttributeResolvers(eddAttributesSpecifier).FirstOrDefault();

        if (attributeResolverContainer == null)
        {
            return result;
        }

        // The resolver's result must be a List<AttributeResult>, or this cast throws.
        var attributeResults = (List<AttributeResult>)attributeResolverContainer.AttributeResolver.GetAttributes(eddAttributesSpecifier, context);
        VariableTypeEnum varType = VariableTypeEnum.Undefined;
        foreach (AttributeResult r in attributeResults)
        {
            if (!r.Status.IsSuccessful)
            {
                LogEntry logEntry = new LogEntry("Unhandled exception occurred in Fetching Variable Types.",
                                                  new List<string> { "General", "ConfigurationManager" },
                                                  null,
                                                  TraceEventType.Error);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", referenceIdentifier);
                logEntry.ExtendedProperties.Add("Status", r.Status);
                logger.Log(logEntry);
                continue;
            }

            if (r.AttributeName == AttributeNameEnum.VariableType)
            {
                varType = (VariableTypeEnum)r.Value;
            }
        }

        // Only numeric variable types are range checked; all other types, and a missing Type
        // attribute, report in range.
        if (varType != VariableTypeEnum.Double
            && varType != VariableTypeEnum.Integer
            && varType != VariableTypeEnum.UnsignedInteger
            && varType != VariableTypeEnum.Double)
        {
            return result;
        }

        List<MinMaxPair> resultsForMinMax = this.GetMinMaxInformation(referenceIdentifier, context);
        if (resultsForMinMax == null)
        {
            return result;
        }

        // From here on the value counts as out of range until one min/max pair contains it,
        // inclusive at both ends. An empty pair list therefore reports out of range.
        result = true;
        foreach (MinMaxPair minMaxPair in resultsForMinMax)
        {
            try
            {
                // The bounds are converted to the runtime type of the value, so the comparison is
                // done in that type. For example, a uint value with bounds 0.0 and 100.0 compares
                // against 0u and 100u.
                object minValue = ((IConvertible)minMaxPair.MinValue).ToType(valueToTest.GetType(), null);
                object maxValue = ((IConvertible)minMaxPair.MaxValue).ToType(valueToTest.GetType(), null);
                IComparable comparableValue = (IComparable)valueToTest;

                if (comparableValue.CompareTo(minValue) >= 0 && comparableValue.CompareTo(maxValue) <= 0)
                {
                    result = false;
                    return result;
                }
            }
            catch (Exception e)
            {
                LogEntry logEntry1 = new LogEntry("Unhandled exception occurred in Comparing Value to the MinMaxPairs.",
                                                new List<string> { "General", "ConfigurationManager" },
                                                null,
                                                TraceEventType.Error);
                logEntry1.ExtendedProperties.Add("Exception", e);
                logEntry1.ExtendedProperties.Add("ReferenceIdentifier", referenceIdentifier);
                logEntry1.ExtendedProperties.Add("Type of Value", valueToTest == null ? null : valueToTest.GetType());
                logEntry1.ExtendedProperties.Add("Is value out of range", result);
                logger.Log(logEntry1);
            }
        }

        return result;
    }

    protected List<MinMaxPair> GetMinMaxInformation(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        List<MinMaxPair> result = null;

        try
        {
            var requestedAttributes = new List<AttributeSpecifier>();
            AttributeSpecifier requestedAttribute = new AttributeSpecifier(AttributeNameEnum.MinMaxValues);
            requestedAttributes.Add(requestedAttribute);
            EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier((DdItemReferenceIdentifier)referenceIdentifier, requestedAttributes, context);
            AttributeResolverContainer attributeResolverContainer = GetAttributeResolverLocator().GetAttributeResolvers(eddAttributesSpecifier).FirstOrDefault();

            if( attributeResolverContainer != null )
            {
                // Any exception in fetching the min/max list is logged and yields null, which the
                // caller treats as in range.
                var results = (List<AttributeResult>)attributeResolverContainer.AttributeResolver.GetAttributes(eddAttributesSpecifier, context);
                foreach( AttributeResult r in results )
                {
                    if( r.Status.IsSuccessful == false )
                    {
                        LogEntry logEntry = new LogEntry( "Unhandled exception occurred in Fetching MinMaxPairs.",
                            new List<string> { "General", "ConfigurationManager" },
                            null,
                            TraceEventType.Error );
                        logEntry.ExtendedProperties.Add( "ReferenceIdentifier", referenceIdentifier );
                        logEntry.ExtendedProperties.Add( "Status", r.Status );
                        logger.Log( logEntry );
                        continue;
                    }

                    if( r.AttributeName == AttributeNameEnum.MinMaxValues )
                    {
                        // When several successful MinMaxList results arrive, the last one wins. A
                        // value of another type yields null, which the caller treats as in range.
                        result = r.Value as List<MinMaxPair>;
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogEntry logEntry = new LogEntry("Unhandled exception occurred in Fetching MinMaxPairs.",
                                              new List<string> { "General", "ConfigurationManager" },
                                              null,
                                              TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            logEntry.ExtendedProperties.Add("ReferenceIdentifier", referenceIdentifier);
            logger.Log( logEntry );
        }

        return result;
    }

    /// <summary>
    /// This method will recreate list value after specified variable's value is retrieved and has non-default quality if specified variable value applies to one of the list count variables.
    /// It removes all list values and reinserts new default values based on the variable value
    /// </summary>
    /// <param name="systemId">The system id to use for creation of list</param>
    /// <param name="possibleListCountVarRefId">variable's reference identifier which value was retrieved</param>
    /// <param name="value">retrieved variable value</param>
    /// <param name="listCountVarTable">table of all known list and count variables</param>
    /// <param name="dataSource">data source to use for creation of list</param>
    /// <param name="context">context of the call</param>
    public void RecreateListAfterCountVariableValueReceived(SystemId systemId, IdedValueItemReferenceIdentifier possibleListCountVarRefId, object value, IEnumerable<ListAndCountParameter> listCountVarTable, IDataSource dataSource, CallHandleContext context)
    {
        // The value arrives as an object, but it must be a SourceValue; any other type makes this
        // cast throw an InvalidCastException before any check runs.
        SourceValue sourceValue = (SourceValue)value;

        // If value was not retrieved successfully -> do not try to recreate list
        if (!sourceValue.Quality.IsUsable)
        {
            return;
        }

        // Do not try to recreate list if value was not retrieved yet
        if (sourceValue.Quality.IsDefault)
        {
            return;
        }

        // Only whole-number counts of type int, uint, long or ulong can resize a list; any other
        // data type, including floating point or a string, leaves the list untouched.
        if (!(sourceValue.Data is int || sourceValue.Data is uint || sourceValue.Data is long || sourceValue.Data is ulong))
        {
            return;
        }

        List<WriteValueInfo> defaultListValues = new List<WriteValueInfo>();
        // The table is scanned for the list whose count variable was just read.
        foreach (ListAndCountParameter variable in listCountVarTable)
        {
            // Only the first table entry whose count variable matches the retrieved variable is
            // processed, because every path inside this branch returns.
            if (((DdItemReferenceIdentifier)variable.CountRefId).ValueAccessKeyEquals((DdItemReferenceIdentifier)possibleListCountVarRefId))
            {
                // A count variable that the published or pushed class defines is left alone, so
                // its list is not cleared and rebuilt here.
                if (this.IsDefinedInAnyClass(possibleListCountVarRefId, context))
                {
                    return;
                }

                // Remove all list values
                uint currentListCount = this.GetListCount(variable.ListRefId, systemId, context);

                // Each deletion targets index 0, so the list shrinks from the front and the loop
                // runs once per element that was counted before deletion began. For example, a
                // count of 3 means three deletions at index 0.
                for (int i = 0; i < currentListCount; i++)
                {
                    this.ListDeleteElementAt(variable.ListRefId, 0, systemId, dataSource, context);
                }

                // Insert default values
                ulong count = Convert.ToUInt64(sourceValue.Data);
                // Each insertion also goes to index 0 with an empty value list, so every new
                // element receives default values. For example, a count of 4 inserts four default
                // elements.
                for (ulong i = 0; i < count; i++)
                {
                    this.ListInsert(variable.ListRefId, 0, systemId, dataSource, context, defaultListValues);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Returns count of particular list.
    /// If possible, it will be retrieved from workspace, if not, it will be retrieved from device
    /// </summary>
    /// <param name="listRid">reference identifier of the list</param>
    /// <param name="systemId">id of the system the list is connected to</param>
    /// <param name="context">context of the call</param>
    /// <returns>count of the list</returns>
    public uint GetListCount(IdedNonValueItemReferenceIdentifier listRid, SystemId systemId, CallHandleContext context)
    {
        // The workspace copy takes precedence; the data source count is used only when the
        // workspace storage holds no list.
        IList list = (IList)this.GetWorkspaceStorage().Get(systemId, (IdedItemReferenceIdentifier)listRid);

        if (list != null)
        {
            return list.Count;
        }
        else
        {
            return this.DataSource.GetListCount(listRid, systemId, context);
        }
    }

    /// <summary>
    /// Inserts values to list and index specified
    /// </summary>
    /// <param name="listRid">reference identifier of the list</param>
    /// <param name="index">index to insert values on</param>
    /// <param name="systemId">id of the system the list is conntected to</param>
    /// <param name="dataSource">data source to use for creation of the list</param>
    /// <param name="context">context of the call</param>
    /// <param name="valuePairs">values to insert</param>
    public void ListInsert(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context, IList<WriteValueInfo> valuePairs)
    {
        IEnumerable<IdentifiedValue> identifiedValues = null;
        IList list = (IList)GetWorkspaceStorage().GetContainer(systemId, listRid);
        ReferenceIdentifierElement lastElement = ((IdedItemReferenceIdentifier)listRid).AttributeAccessKey.KeyElements.Last();

        // A workspace container is created only when none exists and no variable below the list is
        // published or pushed. Such lists are left to the data source alone.
        if (list == null && !this.IsItemDefinedRecursively((DdItemReferenceIdentifier)listRid, lastElement.ItemId, lastElement.ItemType, context))
        {
            list = (IList)GetWorkspaceStorage().CreateContainer(this.GetView().SystemId, listRid, dataSource, this.GetEddService(), context);
        }

        if (list != null)
        {
            // The workspace list changes first, so the shifted elements can be collected. The data
            // source is updated next, and the notification is raised last, after both agree.
            list.ListInsert(index);
            identifiedValues = list.GetShiftedListElements(index, listRid, this.GetEddService(), this.GetWorkspaceStorage(), systemId, context);
        }

        // The data source is always updated, whether or not a workspace container exists.
        DataSource.ListInsert(listRid, index, systemId, dataSource, context, valuePairs);

        if (identifiedValues != null)
        {
            this.RaiseValuesWritten(identifiedValues, systemId, context);
        }
    }

    /// <summary>
    /// Deletes element at given list and index
    /// </summary>
    /// <param name="listRid">reference identifier of the list</param>
    /// <param name="index">index to delete</param>
    /// <param name="systemId">id of the system the list is conntected to</param>
    /// <param name="dataSource">data source to use for creation of the list</param>
    /// <param name="context">context of the call</param>
    public void ListDeleteElementAt(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context)
    {
        IEnumerable<IdentifiedValue> identifiedValues = null;
        IList list = (IList)GetWorkspaceStorage().GetContainer(systemId, listRid);

        if (list != null)
        {
            // The same order applies as for inserts: workspace first, then data source, then the
            // notification for the elements that moved.
            list.ListDeleteElementAt(index);
            identifiedValues = list.GetShiftedListElements(index, listRid, this.GetEddService(), this.GetWorkspaceStorage(), systemId, context);
        }

        DataSource.ListDeleteElementAt(listRid, index, systemId, dataSource, context);

        if (identifiedValues != null)
        {
            this.RaiseValuesWritten(identifiedValues, systemId, context);
        }
    }

    /// <summary>
    /// Returns true if the child with itemId and itemType, or any of its own children, is a variable defined by the published or pushed class
    /// </summary>
    /// <param name="parent">reference identifier of parent</param>
    /// <param name="itemId">itemId of child</param>
    /// <param name="itemType">itemType of child</param>
    /// <param name="context">context of call</param>
    /// <returns>true if such a variable exists, false otherwise</returns>
    protected bool IsItemDefinedRecursively(DdItemReferenceIdentifier parent, uint itemId, ItemTypeEnum itemType, CallHandleContext context)
    {
        try
        {
            ReferenceIdentifierBuilder builder = new ReferenceIdentifierBuilder();
            ReferenceIdentifierElement lastElement;
            ItemTypeEnum childType;

            switch (itemType)
            {
                case ItemTypeEnum.Variable:
                    {
                        DdItemReferenceIdentifier variableRid = builder.CreateValueAppendedReferenceIdentifier(parent, itemType, itemId);
                        return this.IsDefinedInAnyClass((IdedValueItemReferenceIdentifier)variableRid, context);
                    }

                // For arrays and lists, only the element type is checked, through the
                // IndexItemArray attribute, never each element.
                case ItemTypeEnum.Array:
                case ItemTypeEnum.List:
                    {
                        DdItemReferenceIdentifier containerRid = builder.CreateNonValueAppendedReferenceIdentifier(parent, itemType, itemId);
                        var attributesSpecifier = new EddAttributesSpecifier(containerRid, new[] { new AttributeSpecifier(AttributeNameEnum.IndexItemArray) }, context);
                        AttributeResult result = this.GetEddService().GetAttributes(attributesSpecifier).FirstOrDefault(r => r.AttributeName == AttributeNameEnum.IndexItemArray);

                        if (result == null)
                        {
                            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.MissingRequiredObjectAttribute));
                        }

                        if (!result.Status.IsSuccessful)
                        {
                            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.MissingRequiredObjectAttribute, result.Status));
                        }

                        uint elementItemId = Convert.ToUInt32(result.Value);
                        lastElement = this.GetEddService().GetItemById(parent, elementItemId, context).EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();

                        // The recursion keeps the original parent, so the element item is resolved
                        // against that same parent.
                        return this.IsItemDefinedRecursively(parent, lastElement.ItemId, lastElement.ItemType, context);
                    }

                // Records and variable lists recurse into their members, and collections into
                // their collection members. The answer is true as soon as one child qualifies.
                case ItemTypeEnum.Record:
                case ItemTypeEnum.VariableList:
                    childType = ItemTypeEnum.Member;
                    break;

                case ItemTypeEnum.Collection:
                    childType = ItemTypeEnum.Member;
                    break;

                // Any other item type is an invalid parameter; this StatusException is not caught
                // here.
                default:
                    throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OperationParameterValueError));
            }

            EddChildrenSpecifier childrenSpecifier = new EddChildrenSpecifier(builder.CreateSimpleRid(parent, itemType, itemId, childType), context);
            foreach (var item in this.GetEddService().GetChildren(childrenSpecifier))
            {
                // Each child's identifier is relative to the child, so its first key element names
                // the child item.
                lastElement = item.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray()[0];

                if (this.IsItemDefinedRecursively(parent, lastElement.ItemId, lastElement.ItemType, context))
                {
                    return true;
                }
            }
            return false;
        }
        catch (ObjectDisposedException)
        {
            return true;
        }
    }
}

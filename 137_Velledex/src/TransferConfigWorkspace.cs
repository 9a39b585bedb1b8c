using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Base class for transfer and configuration workspaces.
/// </summary>
public abstract class TransferConfigWorkspace : ITransferConfigWorkspace
{
    #region Fields

    /// <summary>
    /// Data source used for reading and writting from hart field devices.
    /// </summary>
    private readonly IDataSource sourceDatasource;

    /// <summary>
    /// Data source used for reading and writting from reconcilling service.
    /// </summary>
    private readonly IDataSource destinationDatasource;

    /// <summary>
    /// Data source used for reading and writing data from a real time (online) source.
    /// </summary>
    private readonly IOnlineDataSource onlineDataSource;

    /// <summary>
    /// Used to check for EDD caching.
    /// </summary>
    private readonly IEddService eddService;

    /// <summary>
    /// Handle of this workspace.
    /// </summary>
    private readonly WorkspaceHandle workspaceHandle;

    /// <summary>
    /// Handle to the view.
    /// </summary>
    private readonly IView view;

    /// <summary>
    /// Provides producer and consumer default values used to populate known references that do
    /// not have a value and have not been set by a call to WriteValues().
    /// </summary>
    private readonly IDefaultValueResolver defaultValueResolver;

    /// <summary>
    /// Logger used to log entries.
    /// </summary>
    protected readonly ILogger Logger;

    /// <summary>
    /// Configuration settings provider.
    /// </summary>
    protected readonly IConfigurationSettings ConfigurationSettings;

    /// <summary>
    /// Database used for persisting variables.
    /// </summary>
    private readonly IWorkspaceStorage storage;

    /// <summary>
    /// Used to get Attributes about a reference.
    /// </summary>
    private readonly IAttributeResolverLocator attributeResolverLocator;

    /// <summary>
    /// Counter used to give each workspace a unique handle.
    /// </summary>
    private static uint unique;

    /// <summary>
    /// Used to track current call contexts.
    /// </summary>
    private readonly ICallContextManager callContextManager;

    /// <summary>
    /// Checks circularDependency in DefaultValue() and if parent reference is specified.
    /// </summary>
    private readonly ICircularDependencyChecker circularDependencyChecker;

    /// <summary>
    /// Used to run Actions
    /// </summary>
    protected readonly IActionHandler ActionHandler;
    #endregion

    #region Construction and destruction

    /// <summary>
    /// Initializes a new instance of the workspace class.
    /// </summary>
    /// <param name="sourceDatasource">Datasource used for reading hart field devices data. This value cannot be null.</param>
    /// <param name="destinationDatasource">Datasource used for reading data from reconciling service. This value cannot be null.</param>
    /// <param name="onlineDataSource">Datasource used for reading and writting data from a real time (online) source, such as a hart field device.</param>
    /// <param name="eddService">EDD caching service.</param>
    /// <param name="view">Handle of the view that this config workspace is accessing.</param>
    /// <param name="defaultValueResolver">Default value provider.</param>
    /// <param name="logger">Logger to use to log entries.</param>
    /// <param name="configurationSettings">App or test provider of configuration settings.</param>
    /// <param name="storage">The storage.</param>
    /// <param name="attributeResolverLocator">The attribute Resolver Locator.</param>
    /// <param name="callContextManager">The call Context Manager.</param>
    /// <param name="circularDependencyChecker">Checks circularDependency in DefaultValue() and if parent reference is specified.</param>
    /// <param name="workspaceId">Id of this workspace.</param>
    /// <param name="actionHandler">Used to run actions.</param>
    /// <exception cref="System.ArgumentNullException">Thrown if any of the required arguments are null.</exception>
    protected TransferConfigWorkspace(IDataSource sourceDatasource, IDataSource destinationDatasource, IDataSource onlineDataSource, IEddService eddService, IView view, IDefaultValueResolver defaultValueResolver, ILogger logger, IConfigurationSettings configurationSettings, IWorkspaceStorage storage, IAttributeResolverLocator attributeResolverLocator, ICallContextManager callContextManager, ICircularDependencyChecker circularDependencyChecker, WorkspaceId workspaceId, IActionHandler actionHandler)
    {
        if (configurationSettings == null)
        {
            throw new ArgumentNullException("configurationSettings");
        }

        if (sourceDatasource == null)
        {
            throw new ArgumentNullException("sourceDatasource");
        }

        if (destinationDatasource == null)
        {
            throw new ArgumentNullException("destinationDatasource");
        }

        if (onlineDataSource == null)
        {
            throw new ArgumentNullException("onlineDataSource");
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

        if (actionHandler == null)
        {
            throw new ArgumentNullException("actionHandler");
        }

        this.sourceDatasource = sourceDatasource;
        this.destinationDatasource = destinationDatasource;

        // if this is an online source datasource, it must implement the IOnlineDataSource interface.
        this.onlineDataSource = onlineDataSource as IOnlineDataSource;
        // The online source is accepted as IDataSource but must also implement IOnlineDataSource.
        // The cast result is checked through the property.
        if (this.OnlineDataSource == null)
        {
            throw new ArgumentException("onlineDataSource is not an IOnlineDataSource", "onlineDataSource");
        }

        this.attributeResolverLocator = attributeResolverLocator;
        this.storage = storage;

        this.eddService = eddService;
        this.defaultValueResolver = defaultValueResolver;
        this.Logger = logger;
        this.ConfigurationSettings = configurationSettings;

        // The static counter is post-incremented, so the first workspace in the process gets 0 and
        // each later one gets the next number.
        this.workspaceHandle = new WorkspaceHandle(unique++, workspaceId);
        this.view = view;
        this.callContextManager = callContextManager;
        this.circularDependencyChecker = circularDependencyChecker;
        this.ActionHandler = actionHandler;

        // Logger is not null-checked above, so a null logger fails here with a
        // NullReferenceException.
        this.Logger.Log(new LogEntry(this.GetType().Name + " created", new List<String> { "General", "LifetimeManagement", "TransferConfig" }, null, TraceEventType.Information));
    }

    #endregion

    #region Events

    /// <summary>
    /// The event which a component can subscribe to in order to receive notifications of any changes to this workspaces.
    /// Variables. This allow a component to cache variables on the workspace that are needed for the component operation.
    /// </summary>
    public event Action<ValueChangedEventArgs> NotifyValueChanged;

    /// <summary>
    /// The event which a component can subscribe to in order to receive notifications of values written to this workspace.
    /// </summary>
    public event Action<ValueChangedEventArgs> NotifyValueWritten;

    #endregion

    #region Properties
    /// <summary>
    /// Gets offline DataSource used for reading hart field devices data.
    /// </summary>
    public IDataSource DataSource
    {
        get
        {
            return this.sourceDatasource;
        }
    }

    /// <summary>
    /// Gets datasource used to read from reconcilling service.
    /// </summary>
    public IDataSource DestinationDatasource
    {
        get
        {
            return this.destinationDatasource;
        }
    }

    /// <summary>
    /// Gets online DataSource used for reading and writing data from a real time (online) source,
    /// such as a hart field device.
    /// </summary>
    public IOnlineDataSource OnlineDataSource
    {
        get
        {
            return this.onlineDataSource as IOnlineDataSource;
        }
    }

    /// <summary>
    /// Gets the eddService.
    /// </summary>
    private IEddService EddService
    {
        get
        {
            return this.eddService;
        }
    }

    /// <summary>
    /// Gets handle of this workspace.
    /// </summary>
    public WorkspaceHandle WorkspaceHandle
    {
        get
        {
            return this.workspaceHandle;
        }
    }

    /// <summary>
    /// Gets the view of the device this cache is of.
    /// </summary>
    /// <returns>The view.</returns>
    protected IView GetView()
    {
        return this.view;
    }

    /// <summary>
    /// Gets the defaultValueResolver.
    /// </summary>
    private IDefaultValueResolver DefaultValueResolver
    {
        get
        {
            return this.defaultValueResolver;
        }
    }

    /// <summary>
    /// Gets the storage.
    /// </summary>
    /// <returns>The workspace storage.</returns>
    protected IWorkspaceStorage GetWorkspaceStorage()
    {
        return this.storage;
    }

    /// <summary>
    /// Gets the attributeResolverLocator.
    /// </summary>
    private IAttributeResolverLocator AttributeResolverLocator
    {
        get
        {
            return this.attributeResolverLocator;
        }
    }

    /// <summary>
    /// Gets the callContextManager.
    /// </summary>
    private ICallContextManager CallContextManager
    {
        get { return this.callContextManager; }
    }
    #endregion

    #region methods

    /// <summary>
    /// Destroys a config workspace.
    /// </summary>
    public void Dispose()
    {
        // Only the source data source is disposed; the other sources and the storage are not.
        this.DataSource.Dispose();
    }

    /// <summary>
    /// Begins and asynchronous operation to GetValue.
    /// </summary>
    /// <param name="referenceIdentifier">Value of the value or method reference to get.</param>
    /// <param name="context">The call handle context to execute the read with.</param>
    /// <param name="callback">User delegate.</param>
    /// <param name="state">Async state.</param>
    /// <returns>
    /// Async info.
    /// </returns>
    public abstract IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state);

    /// <summary>
    /// Begins and asynchronous operation to GetValueWithoutPendingQuality.
    /// </summary>
    /// <param name="referenceIdentifier">Value of the value or method reference to get.</param>
    /// <param name="context">The call handle context to execute the read with.</param>
    /// <param name="callback">User delegate.</param>
    /// <param name="state">Async state.</param>
    /// <returns>
    /// Async info.
    /// </returns>
    public abstract IAsyncResult BeginGetValueWithoutPendingQuality(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state);

    /// <summary>
    /// Begins and asynchronous operation to GetArrayOrListValue. Not supported.
    /// </summary>
    /// <param name="referenceIdentifier">Value of the array or list reference to get.</param>
    /// <param name="context">The call handle context to execute the read with.</param>
    /// <param name="callback">User delegate.</param>
    /// <param name="state">Async state.</param>
    public void BeginGetArrayOrListValue(IdedNonValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        LogEntry logEntry = new LogEntry(
            "This operation - BeginGetArrayOrListValue, is not supported!",
            new List<string> { "General", "LifetimeManagement", "TransferConfig" },
            TraceEventType.Error);

        this.Logger.Log(logEntry);

        // This always throws after logging.
        throw new Exception("Operation not supported!");
    }

    /// <summary>
    /// Ends an asynchronous operation to GetValue.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    /// <returns>Value object including value, status, quality, and timestamp.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown if async result is null.</exception>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException">Thrown if the async state is invalid, with StatusCode.Argument.</exception>
    public Value EndGetValue(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException("asyncResult");
        }

        // Only results created as AsyncResult<Value> are accepted; any other type fails with an
        // Argument status.
        AsyncResult<Value> completeResult = asyncResult as AsyncResult<Value>;
        if (completeResult == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.Argument));
        }
        else
        {
            return completeResult.EndInvoke();
        }
    }

    /// <summary>
    /// Retrieve the specified attibutes of a variable from the data source or storage.
    /// </summary>
    /// <param name="referenceIdentifier">Value of the value reference to get.</param>
    /// <param name="attributeList">List of value attribute names and values to get. If the attribute has been previously cached by the workspace, the version is returned from cache by default.</param>
    /// <param name="context">Context for this call over and above CallHandleContext.Context. If this is null, it configured from the WorkspaceStorage and its environmental settings.</param>
    /// <returns>Returns a list of value attribute results for each attribute requested.</returns>
    public IEnumerable<ValueAttributeResult> GetValueAttributes(IdedValueItemReferenceIdentifier referenceIdentifier, IEnumerable<ValueAttributeSpecifier> attributeList, CallHandleContext context)
    {
        List<ValueAttributeResult> results = new List<ValueAttributeResult>();
        IList<ValueAttributeSpecifier> specifiers;

        // if it's a list, make it an IList
        if (attributeList is IList<ValueAttributeSpecifier>)
        {
            // The sequence is materialized once so it is not enumerated twice.
            specifiers = (IList<ValueAttributeSpecifier>)attributeList;
        }
        else
        {
            specifiers = attributeList.ToList();
        }

        for (int index = 0; index < specifiers.Count; index++)
        {
            // Every requested attribute gets a default result, so the result count always equals
            // the specifier count.
            results.Add(new ValueAttributeResult(new ConfigurationStatus(), false, 0));
        }

        return results;
    }

    /// <summary>
    /// Begins an asynchronous operation to SendRequest over all connections normally present in the 'transfer config workspace' instance.
    /// For offline, this would be out of the configuration file parsed by configuration config. For transient this would be the connection used to download the configuration.
    /// For online this would be the online connections.
    /// </summary>
    /// <param name="requestPayload">The entire payload of the request, including any header information and the payload.</param>
    /// <param name="context">The context.</param>
    /// <param name="callback">User delegate.</param>
    /// <param name="state">Async state.</param>
    /// <exception cref="System.ArgumentNullException">Thrown if supplied arguments are null.</exception>
    /// <returns>
    /// Async info.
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

        // The request completes synchronously with an ObjectDisposed status. The callback is
        // required because it is invoked immediately.
        AsyncResult<SendCommRequestResult> result = new AsyncResult<SendCommRequestResult>(callback, state);
        var r = new SendCommRequestResult(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ObjectDisposed), null);
        result.SetAsCompleted(r, null, true);
        return result;
    }

    /// <summary>
    /// Ends the  asynchronous operation issued from BeginSendRequest.
    /// </summary>
    /// <param name="ar">The ar.</param>
    /// <returns>Returns the SendCommRequestResult.</returns>
    public SendCommRequestResult EndSendRequest(IAsyncResult ar)
    {
        AsyncResult<SendCommRequestResult> completeResult = ar as AsyncResult<SendCommRequestResult>;
        // An async result of another type returns null rather than throwing.
        if (completeResult != null)
        {
            return completeResult.EndInvoke();
        }

        return null;
    }


    /// <summary>
    /// Send a raw communications request.
    /// </summary>
    /// <param name="request">Specifies the request to send.</param>
    /// <param name="context">The context for the call.</param>
    /// <param name="callback">The callback delegate.</param>
    /// <param name="state">An object state passed in by the client so that when the 
    /// function is called back, the client can make use of the state object.</param>
    /// <returns>Nothing passed back unless the EndSendSourceRawRequest returns.</returns>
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

        AsyncResult<SendRequestResult> result = new AsyncResult<SendRequestResult>(callback, state);
        // The raw request completes synchronously with an ObjectDisposed status, tagged with this
        // view's system id.
        var r = new SendRequestResult(this.GetView().SystemId, new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ObjectDisposed), null);
        result.SetAsCompleted(r, null, true);
        return result;
    }

    /// <summary>
    /// Ends the asynchronous operation given by BeginSendRequest.
    /// </summary>
    /// <param name="ar">Receives the async result given when the asynchronous send request method was called.</param>
    /// <returns>Returns the Response.</returns>
    public SendRequestResult EndSendRawRequest(IAsyncResult ar)
    {
        AsyncResult<SendRequestResult> completeResult = ar as AsyncResult<SendRequestResult>;
        if (completeResult != null)
        {
            return completeResult.EndInvoke();
        }

        return null;
    }

    /// <summary>
    /// Called by the config manager prior to starting the database copy on an alternate systems nodes.
    /// </summary>
    /// <param name="systemId">The system Id for the system being backed up.</param>
    /// <param name="possibleListCountVarRefId">Reference identifier that may be a list Count variable.</param>
    /// <param name="value">The value read from the device.</param>
    /// <param name="listCountVarTable">A concurrent dictionary where the Key is a list count variable reference identifier and the value is a group of its sublist list count variable reference identifiers.
    /// (LCV-> SUBLIST1, LCV->SUBLIST2 and so on). This is a function calls input parameter and is not a class member variable.</param>
    /// <param name="dataSource">The data source.</param>
    /// <param name="context">Provides context to the call.</param>
    public void RecreateListAfterCountVariableValueReceived(SystemId systemId, IdedValueItemReferenceIdentifier possibleListCountVarRefId, object value, IEnumerable<ListAndCountParameter> listCountVarTable, IDataSource dataSource, CallHandleContext context)
    {
        // Do nothing for the ICommitWorkspace
    }

    /// <summary>
    /// Filters the received value changes and raises the event NotifyValueWritten for them.
    /// </summary>
    /// <param name="valueChangedEventArgs">Information regarding the value change.</param>
    public void ProcessValueChanges(ValueChangedEventArgs valueChangedEventArgs)
    {
        //// filter the contents of the event args 
        ValueChangedEventArgs filteredChangedArgs = new ValueChangedEventArgs(this.GetView().SystemId, valueChangedEventArgs.IsBuiltinSendWriteCmd);
        foreach (ValueChange item in valueChangedEventArgs.ValueList)
        {
            IVariable variable = null;
            try
            {
                variable = (IVariable)this.GetWorkspaceStorage().Get(this.GetView().SystemId, item.ReferenceIdentifier);
            }
            catch (StatusException statusException)
            {
                // Only a VariableValueNotAvailable configuration status means "not in storage".
                // Every other exception is rethrown and stops processing of the remaining items.
                if (statusException.Status == null || !(statusException.Status.StatusData is StatusCodes.ConfigurationStatusCode))
                {
                    throw;
                }

                if ((StatusCodes.ConfigurationStatusCode)statusException.Status.StatusData != StatusCodes.ConfigurationStatusCode.VariableValueNotAvailable)
                {
                    throw;
                }
            }

            // Values already held in storage are only passed on for builtin send write commands.
            if (variable != null && !valueChangedEventArgs.IsBuiltinSendWriteCmd)
            {
                continue;
            }

            filteredChangedArgs.ValueList.Add(new ValueChange(item.ReferenceIdentifier, this.WorkspaceHandle, item.DependentAttribute, item.Value, item.Context));

            // reset to not modified
            if (variable != null && item.Value.Quality.IsUsable)
            {
                // The modified flag is cleared only when the written value's quality is usable, so
                // a failed write keeps the variable marked as modified.
                variable.IsModified = false;
            }
        }

        // Listeners are not notified when filtering removed every item.
        if (filteredChangedArgs.ValueList.Any())
        {
            this.RaiseValueWritten(filteredChangedArgs);
        }
    }

    #region on value changed related routines.

    /// <summary>
    /// Raises the event NotifyValueWritten.
    /// </summary>
    /// <param name="valueChangedEventArgs">Information regarding the written values.</param>
    protected void RaiseValueWritten(ValueChangedEventArgs valueChangedEventArgs)
    {
        if (this.NotifyValueWritten != null)
        {
            this.NotifyValueWritten(valueChangedEventArgs);
        }
    }

    /// <summary>
    /// Updates local clients cache based on the received value changed.
    /// </summary>
    /// <param name="changedArgs">Information regarding the value change.</param>
    private void UpdateVariableCacheFromChange(ValueChangedEventArgs changedArgs)
    {
        foreach (ValueChange valueChange in changedArgs.ValueList)
        {
            IdedValueItemReferenceIdentifier referenceIdentifier = valueChange.ReferenceIdentifier;
            SourceValue sourceValue = valueChange.Value;

            // A change without data is filled with the resolved default. If defaulting fails, the
            // entry is logged and skipped without touching the cache.
            if (sourceValue.Data == null)
            {
                Value defaultValue;
                Exception getDefaultValueException = this.ResolveDefaultValue(referenceIdentifier, valueChange.Context, sourceValue.Quality.AdditionalInformation, false, out defaultValue);

                if (getDefaultValueException != null || defaultValue == null)
                {
                    LogEntry log = new LogEntry("Unable to get a default value", new List<String> { "General", "ConfigurationManager", "ParamCache" }, null, TraceEventType.Error);
                    log.ExtendedProperties.Add("Exception", getDefaultValueException);
                    if (this.Logger.ShouldLog(log))
                    {
                        this.Logger.Log(log);
                    }

                    continue;
                }

                sourceValue = new SourceValue(defaultValue.Data, sourceValue.Quality, sourceValue.Timestamp);
            }

            try
            {
                IVariable variable = this.GetWorkspaceStorage().Get(this.GetView().SystemId, referenceIdentifier) as IVariable;

                // The variable is created with the value when it is missing. An existing variable
                // is force-updated together with its quality and timestamp.
                if (variable == null)
                {
                    variable = this.GetWorkspaceStorage().CreateWithValue(this.GetView().SystemId, referenceIdentifier, this.DataSource, this.EddService, valueChange.Context, sourceValue) as IVariable;
                    if (variable == null)
                    {
                        LogEntry log = new LogEntry("Variable is null after get/create from the workspace storage.", new List<String> { "General", "ConfigurationManager", "ParamCache" }, null, TraceEventType.Error);
                        if (this.Logger.ShouldLog(log))
                        {
                            this.Logger.Log(log);
                        }
                    }
                    else
                    {
                        LogEntry log = new LogEntry(String.Format("Caching Variable {0}", referenceIdentifier), new List<String> { "General", "ConfigurationManager", "ParamCache" }, null, TraceEventType.Information);
                        log.ExtendedProperties.Add("Variable", referenceIdentifier);
                        log.ExtendedProperties.Add("Value", sourceValue);
                        this.Logger.Log(log);
                    }
                }
                else
                {
                    // The attribute names and dataList are parallel lists; the order of entries
                    // must match.
                    List<ValueAttributeNameEnum> valueAttributes = new List<ValueAttributeNameEnum> { ValueAttributeNameEnum.DataQualityAttribute, ValueAttributeNameEnum.TimestampAttribute };
                    List<object> dataList = new List<object> { sourceValue.Quality, sourceValue.Timestamp };

                    LogEntry log = new LogEntry(String.Format("Updating Cached Variable {0}", referenceIdentifier), new List<String> { "General", "ConfigurationManager", "ParamCache" }, null, TraceEventType.Information);
                    log.ExtendedProperties.Add("Variable", referenceIdentifier);
                    log.ExtendedProperties.Add("Value", sourceValue);
                    this.Logger.Log(log);

                    variable.ForceSetValueAndAttributes(this.GetView().SystemId, this.DataSource, this.EddService, referenceIdentifier, sourceValue.Data, valueAttributes, dataList, valueChange.Context);
                }
            }
            catch (StatusException e)
            {
                // After a status failure the entry is removed, so the next read misses the cache
                // instead of using a partly updated value.
                this.GetWorkspaceStorage().Remove(referenceIdentifier);

                LogEntry log = new LogEntry("StatusException was caught.", new List<String> { "General", "ConfigurationManager", "ParamCache" }, null, TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", e);
                if (this.Logger.ShouldLog(log))
                {
                    this.Logger.Log(log);
                }
            }
            catch (ObjectDisposedException)
            {
                // A disposed storage or source skips the entry without removing it.
                continue;
            }
            catch (Exception e)
            {
                // entry was in an unknown state. Remove it and go to next.
                this.GetWorkspaceStorage().Remove(referenceIdentifier);

                LogEntry log = new LogEntry("Exception was caught.", new List<String> { "General", "ConfigurationManager", "ParamCache" }, null, TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", e);
                if (this.Logger.ShouldLog(log))
                {
                    this.Logger.Log(log);
                }
            }
        }
    }

    /// <summary>
    /// Updates the cache from the value changes and then raises the event NotifyValueChanged.
    /// </summary>
    /// <param name="valueChangedEventArgs">Information regarding the value change.</param>
    protected void HandleValueChanged(ValueChangedEventArgs valueChangedEventArgs)
    {
        // The cache is updated before listeners are notified, so handlers that read the workspace
        // see the new values.
        this.UpdateVariableCacheFromChange(valueChangedEventArgs);
        this.RaiseValueChanged(valueChangedEventArgs);
    }

    /// <summary>
    /// Raises the event NotifyValueChanged.
    /// </summary>
    /// <param name="valuesChanged">Information regarding the value change.</param>
    protected void RaiseValueChanged(ValueChangedEventArgs valuesChanged)
    {
        if (this.NotifyValueChanged != null)
        {
            this.NotifyValueChanged(valuesChanged);
        }
    }

    /// <summary>
    /// Get the default value for based on the override method.
    /// </summary>
    /// <param name="referenceIdentifier">Receives identifier of the variable to get the default value for.</param>
    /// <param name="context">Receives the call context information.</param>
    /// <param name="qualityAdditionalInformation">Receives the additional information that will be used to determine the quality of the default value.</param>
    /// <param name="resolveReferenceQuality">True to resolve the quality through the reference identifier, else False.</param>
    /// <param name="defaultValue">Returns the default value.</param>
    /// <returns>Returns an exception if an error occurred else null.</returns>
    protected Exception ResolveDefaultValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, object qualityAdditionalInformation, bool resolveReferenceQuality, out Value defaultValue)
    {
        Exception exception = null;
        defaultValue = null;
        // Defaulting is recorded per call context so that nested default lookups can be checked
        // for cycles. RecordDefaultingEnd sits in finally so that every start is paired with an
        // end, even on failure.
        IDependencyRecorder dependencyRecorder = this.CallContextManager.GetCallContext(context.CallHandle).DependencyRecorder;
        dependencyRecorder.RecordDefaultingStart(referenceIdentifier);

        try
        {
            // Check for circular dependency
            if (this.circularDependencyChecker.CheckForDefaultingRecordCircularDependency(dependencyRecorder))
            {
                // A cycle is returned as an exception rather than thrown, and defaultValue stays
                // null.
                exception = new StatusException(new Status(StatusCodes.ConfigurationStatusCode.DefaultingContainsCircularDependency, StatusType.Error, false));
            }
            else
            {
                // Get the default value
                DefaultValue defaultValueObj = this.DefaultValueResolver.GetDefaultValue(referenceIdentifier, context);
                Timestamp timestamp = new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
                // The quality taken from the resolver is wrapped so that the caller's additional
                // information is attached.
                DataQuality defaultQuality = new DataQuality(defaultValueObj.Quality.Quality, qualityAdditionalInformation, QualityEnum.Good);
                if (resolveReferenceQuality)
                {
                    defaultQuality = this.ResolveReferenceQuality(defaultQuality, referenceIdentifier, context);
                }
                else
                {
                    // When resolveReferenceQuality is true the quality goes through
                    // ResolveReferenceQuality. Otherwise only the device response translation is
                    // applied.
                    defaultQuality = this.ExtractDeviceResponseQuality(defaultQuality, context);
                }

                defaultValue = new Value(defaultValueObj.Data, timestamp, defaultQuality);
            }
        }
        catch (StatusException e)
        {
            exception = e;
        }
        catch (ObjectDisposedException)
        {
            // This happens on reconcile on the destinationDatasource. If it's alreday gone it's not our problem. So return with no value/status set
        }
        catch (Exception e)
        {
            LogEntry log = new LogEntry("Unhandled exception occurred in DefaultValue().", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            log.ExtendedProperties.Add("Exception", e);
            if (this.Logger.ShouldLog(log))
            {
                this.Logger.Log(log);
            }

            // Unexpected exceptions are logged and returned, not rethrown.
            exception = e;
        }
        finally
        {
            dependencyRecorder.RecordDefaultingEnd(referenceIdentifier);
        }

        return exception;
    }

    /// <summary>
    /// Rebuilds the quality with translated device response strings.
    /// </summary>
    /// <param name="quality">The quality.</param>
    /// <param name="context">The context.</param>
    /// <returns>Returns the Quality with a translated DeviceResponseStatus in its AdditionalInformation if any was available else the quality, that 
    /// was passed in.</returns>
    protected DataQuality ExtractDeviceResponseQuality(DataQuality quality, CallHandleContext context)
    {
        if (quality == null)
        {
            return quality;
        }

        // If there is a DeviceResponseStatus in the chain of qualities, its strings need to be translated
        Stack<DataQuality> stack = new Stack<DataQuality>();
        DataQuality currentQuality = quality;
        DeviceResponseStatus deviceResponse;

        while (currentQuality != null)
        {
            stack.Push(currentQuality);
            deviceResponse = currentQuality.AdditionalInformation as DeviceResponseStatus;
            if (deviceResponse != null)
            {
                string description = this.EddService.GetStringTranslation(deviceResponse.CommandResponseCode.Description, context.Context.LanguageName);
                string help = this.EddService.GetStringTranslation(deviceResponse.CommandResponseCode.Help, context.Context.LanguageName);
                // The quality that holds the device response is rebuilt with a translated
                // description and help, and each outer quality is then rewrapped around it. For
                // example, in a chain A → B → DeviceResponseStatus, the result is A' → B' →
                // translated status, and each keeps its own Quality with a Good secondary quality.
                // Only the first device response found is translated.
                DataQuality newQuality = new DataQuality(stack.Pop().Quality, new DeviceResponseStatus(new CommandResponseCode(deviceResponse.CommandResponseCode.Value, deviceResponse.CommandResponseCode.Type, description, help), deviceResponse.CommandItemId), QualityEnum.Good);
                while (stack.Count != 0)
                {
                    newQuality = new DataQuality(stack.Pop().Quality, newQuality, QualityEnum.Good);
                }

                return newQuality;
            }

            currentQuality = currentQuality.AdditionalInformation as DataQuality;
        }

        // If no device response is present, the quality is returned unchanged.
        return quality;
    }

    /// <summary>
    /// Resolves the quality for a reference.
    /// </summary>
    /// <param name="quality">The quality.</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="context">The context.</param>
    /// <returns>Returns the resolved quality.</returns>
    protected DataQuality ResolveReferenceQuality(DataQuality quality, IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        return this.ExtractDeviceResponseQuality(quality, context);
    }

    /// <summary>
    /// Gets notification when reading a value from the source completes. Resolves defaults, runs the variable actions,
    /// checks the range and completes the pending read.
    /// </summary>
    /// <param name="asyncResult">Result of the read. Its state holds the read specifier and the pending read.</param>
    protected void OnGetValueCompleted(IAsyncResult asyncResult)
    {
        // The async state must be a tuple of the read specifier and the pending
        // AsyncResult<Value>. Any other state makes these casts throw before the result is ever
        // completed.
        var readState = (Tuple<GetSourceValueSpecifier, IAsyncResult>)asyncResult.AsyncState;
        var result = (AsyncResult<Value>)readState.Item2;
        GetSourceValueSpecifier specifier = readState.Item1;
        Value value = null;
        object qualityInformation = null;
        Exception exception;

        try
        {
            // Phase one turns the source read into a Value. When it cannot, qualityInformation
            // carries the reason into the default-value step.
            GetSourceValueResult sourceResult = this.EndGetSourceValue(asyncResult);
            if (!sourceResult.Status.IsSuccessful)
            {
                qualityInformation = sourceResult.Status;
            }
            else
            {
                SourceValue sourceValue = sourceResult.Value;
                qualityInformation = sourceValue.Quality;
                if (sourceValue.Data != null)
                {
                    // The timestamp keeps the device timestamp together with the time the value
                    // was received here.
                    Timestamp timestamp = new Timestamp(sourceValue.Timestamp, DateTime.UtcNow);
                    object data = sourceValue.Data;
                    DataQuality quality = this.ResolveReferenceQuality(sourceValue.Quality, specifier.ReferenceIdentifier, specifier.Context);
                    // A true result from IsValueInRange means the value lies outside every min/max
                    // pair, and is then marked as OutOfRange.
                    if (this.IsValueInRange(specifier.ReferenceIdentifier, specifier.Context, data))
                    {
                        quality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
                    }

                    value = new Value(data, timestamp, quality);
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // A disposed source gives a BadDeviceConfigured value with null data. Because value is
            // then not null, no default is resolved for it.
            value = new Value(null, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality(QualityEnum.BadDeviceConfigured, null, QualityEnum.Good));
        }
        catch (StatusException statusException)
        {
            // The status becomes the quality information that is attached to the default value.
            qualityInformation = statusException.Status;
        }
        catch (Exception e)
        {
            LogEntry log = new LogEntry("Unhandled exception occurred in GetValueCallback().", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            log.ExtendedProperties.Add("Exception", e);
            if (this.Logger.ShouldLog(log))
            {
                this.Logger.Log(log);
            }

            qualityInformation = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InternalError);
        }

        // Phase two runs even when phase one failed. It fills in a default if needed, then runs
        // the PostRead actions and the range check.
        exception = null;
        try
        {
            if (value == null)
            {
                // A default is only resolved when phase one produced no value. ResolveDefaultValue
                // may still leave value null, for example after an ObjectDisposedException.
                exception = this.ResolveDefaultValue(specifier.ReferenceIdentifier, specifier.Context, qualityInformation, true, out value);
            }

            object data = null;
            if (value != null)
            {
                data = value.Data;
            }

            object dataBeforeActions = data;
            // Without a value the timestamp falls back to now, so the completed Value always has a
            // timestamp.
            Timestamp timestamp = value != null ? value.Timestamp : new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
            DataQuality quality;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> changedValues = null;

            // The actions may replace data through the ref parameter and may report values they
            // set on other references in changedValues.
            if (this.ActionHandler.ExecuteVariableActionsOnAccess(specifier.Context, null, VariableActionType.PostRead, this.WorkspaceHandle, specifier.ReferenceIdentifier, ref data, out changedValues))
            {
                quality = value != null ? value.Quality : new DataQuality(QualityEnum.Good, null, QualityEnum.Good);

                // If the actions did not change the value itself, look for a value they set on this reference.
                if (AreValuesEqual(dataBeforeActions, data))
                {
                    foreach (KeyValuePair<IdedValueItemReferenceIdentifier, object> changedValue in changedValues)
                    {
                        // References are matched by value access key, not by object identity.
                        if (((DdItemReferenceIdentifier)changedValue.Key).ValueAccessKeyEquals((DdItemReferenceIdentifier)specifier.ReferenceIdentifier))
                        {
                            data = changedValue.Value;
                            quality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                            break;
                        }
                    }
                }
            }
            else if (value != null)
            {
                // When the actions fail, the earlier quality's additional information is kept
                // under an ActionFailed quality.
                quality = new DataQuality(QualityEnum.FailedToExecuteVariableRefreshAction, value.Quality.AdditionalInformation, QualityEnum.Good);
            }
            else
            {
                quality = new DataQuality(QualityEnum.FailedToExecuteVariableRefreshAction, null, QualityEnum.Good);
            }

            // A bit of a bit enumeration is reported as 1 when set, else 0.
            if (data != null && ((DdItemReferenceIdentifier)specifier.ReferenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
            {
                // For a bit-enumeration reference the last key element's ItemId is used as the bit
                // mask, and the value collapses to 1u or 0u. For example, with ItemId 0x04, a data
                // value of 6 gives 6 & 4 = 4, so the result is 1u; a data value of 3 gives 3 & 4 =
                // 0, so the result is 0u. Convert.ToUInt64 throws for data that cannot be
                // converted, and the catch below then logs that exception.
                data = (specifier.ReferenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(data)) != 0ul ? 1u : 0u;
            }

            // The range check is repeated because actions, defaulting or the bit mapping may have
            // changed the data.
            if (this.IsValueInRange(specifier.ReferenceIdentifier, specifier.Context, data))
            {
                quality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
            }

            value = new Value(data, timestamp, quality);
        }
        catch (ObjectDisposedException)
        {
            value = new Value(null, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality(QualityEnum.BadDeviceConfigured, null, QualityEnum.Good));
        }
        catch (Exception e)
        {
            exception = e;
            LogEntry log = new LogEntry("Unhandled exception occurred in Workspace.GetValueCallback() - Fetching Default Value or running Actions.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            log.ExtendedProperties.Add("Exception", e);
            log.ExtendedProperties.Add("ReferenceIdentifier", specifier.ReferenceIdentifier);
            this.Logger.Log(log);
        }

        // The pending read is always completed, with a value, an exception or both, and never
        // synchronously.
        result.SetAsCompleted(value, exception, false);
    }

    #endregion
    #endregion

    /// <summary>
    /// A common way of handling the Euqal comparison of the value, since we could have different types
    /// to compare against. Byte arrays are compared by their hexadecimal text, all other values by their
    /// string representation.
    /// </summary>
    /// <param name="deviceValue">
    /// Receives the value, that is obtained from the device.
    /// </param>
    /// <param name="readValue">
    /// Receives the input value, that was read from the configuration tool. 
    /// </param>
    /// <returns>True if both values are null or represent the same value, else False.</returns>
    protected static bool AreValuesEqual(object deviceValue, object readValue)
    {
        if (deviceValue == null && readValue == null)
        {
            return true;
        }

        // A null value is never equal to a non null value.
        if (deviceValue == null || readValue == null)
        {
            return false;
        }

        byte[] readValueAsByteArray = readValue as byte[];
        if (readValueAsByteArray != null)
        {
            // Byte arrays are compared as hex text. For example, {0x0A, 0xFF} becomes "0x0AFF".
            // When readValue is a byte array, deviceValue must be one as well, or the cast throws.
            string deviceString = "0x" + BitConverter.ToString((byte[])deviceValue).Replace("-", "");
            string readString = "0x" + BitConverter.ToString(readValueAsByteArray).Replace("-", "");
            return deviceString == readString;
        }

        // Other values are compared by their string form, so int 5 and the string "5" count as
        // equal.
        return deviceValue.ToString() == readValue.ToString();
    }
    #region Routines used for comparing min/max, value and access values.

    /// <summary>
    /// Checks the read value against the min and max pairs of a numeric variable in the online view.
    /// </summary>
    /// <param name="referenceIdentifier">
    /// Receives the reference identifier.
    /// </param>
    /// <param name="context">
    /// Receives the call context.
    /// </param>
    /// <param name="valueToBeCompared">
    /// Receives the input value, that was read from the configuration tool.
    /// </param>
    /// <returns>
    /// Returns True if the valueToBeCompared lies outside every min max pair, else False.
    /// </returns>
    protected bool IsValueInRange(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, object valueToBeCompared)
    {
        bool result = false;
        // The range check only applies in the online view. Every other view reports false, so no
        // OutOfRange quality is set.
        if (this.GetView().ViewEnum != ViewEnum.Online)
        {
            return result;
        }

        // Get the Variable type
        var specifiers = new List<AttributeSpecifier>();
        AttributeSpecifier specifier = new AttributeSpecifier(AttributeNameEnum.VariableType);
        specifiers.Add(specifier);
        EddAttributesSpecifier eds = new EddAttributesSpecifier((DdItemReferenceIdentifier)referenceIdentifier, specifiers, context);
        AttributeResolverContainer resolver = this.AttributeResolverLocator.GetAttributeResolvers(eds).FirstOrDefault();
        if (resolver == null)
        {
            return result;
        }

        VariableTypeEnum variableType = VariableTypeEnum.Undefined;
        foreach (AttributeResult attribute in (List<AttributeResult>)resolver.AttributeResolver.GetAttributes(eds, context))
        {
            if (!attribute.Status.IsSuccessful)
            {
                LogEntry logEntry = new LogEntry("Unhandled exception occurred in Fetching Variable Types.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", referenceIdentifier);
                logEntry.ExtendedProperties.Add("Status", attribute.Status);
                this.Logger.Log(logEntry);
            }
            else if (attribute.AttributeName == AttributeNameEnum.VariableType)
            {
                // If several successful type attributes are returned, the last one wins.
                variableType = (VariableTypeEnum)attribute.Value;
            }
        }

        switch (variableType)
        {
            case VariableTypeEnum.Integer:
            case VariableTypeEnum.Float:
            case VariableTypeEnum.Double:
            case VariableTypeEnum.Boolean:
                break;
            default:
                // Only Integer, Float, FloatingPoint and Boolean variables are range-checked. Any
                // other type, including an unresolved type, returns false.
                return result;
        }

        List<MinMaxPair> pairs = this.GetMinMaxPairs(referenceIdentifier, context);
        if (pairs == null)
        {
            // When no min/max list could be obtained, the value is not treated as out of range.
            return result;
        }

        // The result starts as "out of range" and is cleared as soon as one min/max pair contains
        // the value. An empty pair list therefore reports the value as out of range. A pair that
        // throws during conversion or comparison is logged and skipped, and the loop goes on to
        // the next pair.
        result = true;
        foreach (MinMaxPair minMaxPair in pairs)
        {
            try
            {
                // Both bounds are converted to the runtime type of the value before comparing. For
                // example, an int value of 5 with bounds 0.0 and 10.0 compares as int 5 against 0
                // and 10. A null value throws inside the try and is logged per pair.
                object minValue = ((IConvertible)minMaxPair.MinValue).ToType(valueToBeCompared.GetType(), null);
                object maxValue = ((IConvertible)minMaxPair.MaxValue).ToType(valueToBeCompared.GetType(), null);

                IComparable valueToCheck = (IComparable)valueToBeCompared;
                // The bounds are inclusive: a value equal to the min or the max counts as inside
                // the pair.
                if (valueToCheck.CompareTo(minValue) >= 0 && valueToCheck.CompareTo(maxValue) <= 0)
                {
                    result = false;
                    break;
                }
            }
            catch (Exception e)
            {
                LogEntry logEntry = new LogEntry("Unhandled exception occurred in Comparing Value to the MinMaxPairs.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", referenceIdentifier);
                logEntry.ExtendedProperties.Add("Type of Value", valueToBeCompared == null ? null : valueToBeCompared.GetType());
                logEntry.ExtendedProperties.Add("Is value out of range", result);
                this.Logger.Log(logEntry);
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the min max pairs.
    /// </summary>
    /// <param name="referenceIdentifier">
    /// Receives the reference identifier.
    /// </param>
    /// <param name="context">
    /// Receives the call context.
    /// </param>
    /// <returns>
    /// Returns the min max pairs associated with the variable, null if attribute not found.
    /// </returns>
    private List<MinMaxPair> GetMinMaxPairs(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        List<MinMaxPair> result = null;
        try
        {
            // Get the MinMax resolver.
            var specifiers = new List<AttributeSpecifier>();
            AttributeSpecifier specifier = new AttributeSpecifier(AttributeNameEnum.MinMaxValues);
            specifiers.Add(specifier);
            EddAttributesSpecifier eds = new EddAttributesSpecifier((DdItemReferenceIdentifier)referenceIdentifier, specifiers, context);
            AttributeResolverContainer resolver = this.AttributeResolverLocator.GetAttributeResolvers(eds).FirstOrDefault();
            if (resolver == null)
            {
                return result;
            }

            foreach (AttributeResult attribute in ((List<AttributeResult>)resolver.AttributeResolver.GetAttributes(eds, context)))
            {
                if (!attribute.Status.IsSuccessful)
                {
                    LogEntry logEntry = new LogEntry("Unhandled exception occurred in Fetching MinMaxPairs.", new List<String> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("ReferenceIdentifier", referenceIdentifier);
                    logEntry.ExtendedProperties.Add("Status", attribute.Status);
                    this.Logger.Log(logEntry);
                }
                else if (attribute.AttributeName == AttributeNameEnum.MinMaxValues)
                {
                    // A value that is not a List<MinMaxPair> yields null here, so no range check
                    // is done.
                    result = attribute.Value as List<MinMaxPair>;
                }
            }
        }
        catch (Exception e)
        {
            // Any failure while fetching is logged and turned into null, so that IsValueInRange
            // reports the value as in range.
            LogEntry logEntry = new LogEntry("Unhandled exception occurred in Fetching MinMaxPairs.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            logEntry.ExtendedProperties.Add("ReferenceIdentifier", referenceIdentifier);
            this.Logger.Log(logEntry);
        }

        return result;
    }

    /// <summary>
    /// Checks to see if the variable is of the dynamic class.
    /// </summary>
    /// <param name="referenceIdentifier">
    /// Receives the reference identifier.
    /// </param>
    /// <param name="context">
    /// Receives the call context.
    /// </param>
    /// <returns>
    /// Returns True if it is a dynamic variable false otherwise.
    /// </returns>
    private bool IsDynamicVariable(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        bool result = false;

        // Get the Variable class
        var specifiers = new List<AttributeSpecifier>();
        AttributeSpecifier specifier = new AttributeSpecifier(AttributeNameEnum.Class);
        specifiers.Add(specifier);
        EddAttributesSpecifier eddAttributes = new EddAttributesSpecifier((DdItemReferenceIdentifier)referenceIdentifier, specifiers, context);
        IEnumerable<AttributeResolverContainer> resolver = this.AttributeResolverLocator.GetAttributeResolvers(eddAttributes);
        IList<AttributeResolverContainer> resolvers = resolver as IList<AttributeResolverContainer>;
        if (resolvers == null)
        {
            resolvers = resolver.ToList();
        }

        var valueAttributes = new List<AttributeResult>();
        // First throws when no resolver is found for the class attribute.
        valueAttributes.AddRange(resolvers.First().AttributeResolver.GetAttributes(resolvers.First().EddAttributesSpecifier, context));
        AttributeResult varClass = valueAttributes.FirstOrDefault(a => a.AttributeName == AttributeNameEnum.Class);

        if (varClass == null)
        {
            // A missing class attribute is an error. An unsuccessful class attribute only makes
            // the variable count as non-dynamic.
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NullReference), "Unexpected null return.");
        }
        else if (varClass.Status.IsSuccessful && ((ClassEnum)varClass.Value & ClassEnum.Dynamic) == ClassEnum.Dynamic)
        {
            result = true;
        }

        return result;
    }
    #endregion

    #region Routines to set variables from the circular dependency queues.

    /// <summary>
    /// Checks the storage for the requested reference, and returns it.
    /// </summary>
    /// <param name="context">
    /// Receives the call handle context.
    /// </param>
    /// <param name="referenceIdentifier">
    /// Receives the reference identifier.
    /// </param>
    /// <param name="variable">
    /// Returns the variable from the storage, null if it is not in the storage.
    /// </param>
    /// <param name="quality">
    /// Returns the quality associated with the value fetched from the storage.
    /// </param>
    /// <param name="timestampAttributeValue">
    /// Returns the value of the timestamp attribute associated with the value.
    /// </param>
    /// <returns> 
    /// Returns False if a usable cached value that has not reached its maximum age was found, 
    /// True if the value has to be fetched from the source.
    /// </returns>
    /// <exception cref="System.NullReferenceException">Thrown if the cached variable has no quality.</exception>
    protected bool IsCachedValueFresh(CallHandleContext context, IdedValueItemReferenceIdentifier referenceIdentifier, out IVariable variable, out DataQuality quality, out DateTime timestampAttributeValue)
    {
        // The return value means "fetch from source": true on a miss, an unusable quality or a
        // stale value, and false only when the cached value may be used. If the variable is
        // missing, the out values stay at now and null.
        timestampAttributeValue = DateTime.UtcNow;
        quality = null;
        variable = this.GetWorkspaceStorage().Get(this.GetView().SystemId, referenceIdentifier) as IVariable;

        if (variable == null)
        {
            LogEntry logEntry3 = new LogEntry("Reference " + referenceIdentifier.ToFullString() + " not in storage - CACHE MISS", new List<string> { "General", "ParamCache" }, null, TraceEventType.Information);
            this.Logger.Log(logEntry3);
            return true;
        }

        quality = variable.GetValueAttribute<DataQuality>(ValueAttributeNameEnum.DataQualityAttribute);
        timestampAttributeValue = variable.GetValueAttribute<DateTime>(ValueAttributeNameEnum.TimestampAttribute);
        if (quality == null)
        {
            // A cached variable must carry a quality. A missing quality is an error here, not a
            // cache miss.
            throw new NullReferenceException("Quality for cached variable is null");
        }

        if (!quality.IsUsable)
        {
            LogEntry logEntry2 = new LogEntry("Reference " + referenceIdentifier.ToFullString() + " not usable - CACHE MISS", new List<string> { "General", "ParamCache" }, new Dictionary<string, object>() { { "Quality", quality } }, TraceEventType.Information);
            this.Logger.Log(logEntry2);
            return true;
        }

        DateTime currentTime = DateTime.UtcNow;
        uint maxAge = context.Context.MaxAge;

        // Only dynamic variables use the maximum age of the call.
        if (!this.IsDynamicVariable(referenceIdentifier, context))
        {
            // Non-dynamic variables ignore the caller's MaxAge and use the default constant
            // instead.
            maxAge = DefaultCallContext.MaxAgeConstant;
        }

        // Check for device status
        if (((DdItemReferenceIdentifier)referenceIdentifier).ValueAccessKeyEquals((DdItemReferenceIdentifier)Velledex.CCS.Fdi.Core.Constants.HartDeviceStatusRefId))
        {
            // This runs after the dynamic check, so the device status reference always uses the
            // configured DeviceStatusMaxAge, whatever its class.
            maxAge = this.ConfigurationSettings.DeviceStatusMaxAge;
        }

        TimeSpan span = currentTime - timestampAttributeValue;

        // Check to see if it is too old, if so we MUST update it.
        if (span.TotalMilliseconds <= maxAge)
        {
            return false;
        }

        LogEntry logEntry1 = new LogEntry(string.Format("Reference {0} out of date], MaxAge[{1}] - CACHE MISS", referenceIdentifier.ToFullString(), maxAge), new List<string> { "General", "ParamCache" }, null, TraceEventType.Information);
        this.Logger.Log(logEntry1);
        return true;
    }
    #endregion
    #region Routines used to get the source value for the circular dependency check.

    /// <summary>
    /// Asynchronously get a value from the data source. This can throw an exception if the operation could
    /// not be started. Otherwise, it will return the value in the callback or by calling EndGetSourceValue.
    /// </summary>
    /// <param name="getSourceValueSpecifier">Parameters for the read.</param>
    /// <param name="context">Context for the call.</param>
    /// <param name="callback">Asynchronous callback to call after it's done.</param>
    /// <param name="state">User state to pass to the callback.</param>
    /// <returns>Nothing passed back unless the EndGetSourceValue returns.</returns>
    public IAsyncResult BeginGetSourceValue(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        DataQuality quality = null;
        DateTime timestamp;
        IVariable variable;

        var asyncResult = new AsyncResult<GetSourceValueResult>(callback, state);

        try
        {
            // check the cache and use if it's still fresh
            bool retrieveFromSource = this.IsCachedValueFresh(context, getSourceValueSpecifier.ReferenceIdentifier, out variable, out quality, out timestamp);

            if (retrieveFromSource)
            {
                // The outer asyncResult is passed as state; SourceValueCompletionCallback casts it
                // back to complete it.
                this.DataSource.BeginGetSourceValue(getSourceValueSpecifier, context, this.SourceValueCompletionCallback, asyncResult);
            }
            else
            {
                // A fresh cached value completes synchronously, and its quality still gets the
                // device response strings translated.
                var result = new GetSourceValueResult(new SourceValue(variable.GetValue(getSourceValueSpecifier.ReferenceIdentifier), this.ExtractDeviceResponseQuality(quality, getSourceValueSpecifier.Context), timestamp));
                asyncResult.SetAsCompleted(result, null, true);
            }
        }
        catch (ObjectDisposedException)
        {
            // A disposed storage or source is reported as a BadDeviceConfigured value instead of
            // an exception.
            var result = new GetSourceValueResult(new SourceValue(null, new DataQuality(QualityEnum.BadDeviceConfigured, null, QualityEnum.Good), DateTime.Now));
            asyncResult.SetAsCompleted(result, null, true);
        }
        catch (Exception e)
        {
            LogEntry log = new LogEntry("Exception occurred in BeginGetSourceValue().", new List<String> { "General", "WorkspaceStorage" }, null, TraceEventType.Error);
            log.ExtendedProperties.Add("Exception", e);
            if (this.Logger.ShouldLog(log))
            {
                this.Logger.Log(log);
            }

            // Any other failure is reported as InternalError quality, so BeginGetSourceValue does
            // not throw once the AsyncResult exists.
            var result = new GetSourceValueResult(new SourceValue(null, new DataQuality(QualityEnum.StatusError, null, QualityEnum.Good), DateTime.Now));
            asyncResult.SetAsCompleted(result, null, true);
        }

        return asyncResult;
    }

    /// <summary>
    /// Begins an asynchronous operation to get a source value only if last value has been Good.
    /// Note: this function would only be used when last sent request has been fulfilled and value is not 'pending'.
    /// </summary>
    /// <param name="getSourceValueSpecifier">Specifies the reference identifier to get the source value.</param>
    /// <param name="context">Provides context to the call.</param>
    /// <param name="callback">User's custom callback to call when operation is complete.</param>
    /// <param name="state">For persisting context across calls.</param>
    public IAsyncResult BeginGetSourceValueWithoutPendingQuality(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        // This behaves exactly like BeginGetSourceValue, including the cache check.
        return this.BeginGetSourceValue(getSourceValueSpecifier, context, callback, state);
    }

    /// <summary>
    /// Gets notification when reading a value from the data source completes and completes the pending read
    /// with its result.
    /// </summary>
    /// <param name="asyncResult">Result of the read.</param>
    private void SourceValueCompletionCallback(IAsyncResult asyncResult)
    {
        var result = (AsyncResult<GetSourceValueResult>)asyncResult.AsyncState;

        Exception exception = null;
        GetSourceValueResult realResult = null;
        try
        {
            realResult = this.DataSource.EndGetSourceValue(asyncResult);
        }
        catch (Exception e)
        {
            exception = e;
        }
        finally
        {
            // Completion sits in finally so that the caller's pending read always finishes,
            // carrying either the result or the exception.
            result.SetAsCompleted(realResult, exception, false);
        }
    }

    /// <summary>
    /// Ends an asynchronous operation to GetSourceValue.
    /// </summary>
    /// <param name="asyncResult">Async info.</param>
    /// <returns>Returns a GetSourceValueResult structure.</returns>
    /// <exception cref="System.ArgumentNullException">Thrown if async result is null.</exception>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException">Thrown if the async state is invalid, with StatusCode.Argument</exception>
    public GetSourceValueResult EndGetSourceValue(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException("asyncResult");
        }

        // Only results created by BeginGetSourceValue are accepted here; any other type is logged
        // and rejected.
        var realResult = asyncResult as AsyncResult<GetSourceValueResult>;
        if (realResult == null)
        {
            this.Logger.Log(new LogEntry("TransferConfigWorkspace.EndGetSourceValue() is throwing an incorrect Argument exception", new List<String> { "General", "LifetimeManagement", "TransferConfig" }, TraceEventType.Error));
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.Argument));
        }
        else
        {
            return realResult.EndInvoke();
        }
    }

    #region Helper routines
    /// <summary>
    /// Notifies all handlers when asynchronous onlyGetSourceValue completes.
    /// </summary>
    /// <param name="referenceIdentifier">Reference identifier for the entry that changed.</param>
    /// <param name="source">Primary data source that made the notification.</param>
    /// <param name="value">Gets or sets value associated with the specified reference identifier.</param>
    /// <param name="context">Context for the call.</param>
    private void RaiseAndNotifyHandlerGetSourceValueComplete(IdedValueItemReferenceIdentifier referenceIdentifier, string source, SourceValue value, CallHandleContext context)
    {
        var valueChanged = new ValueChangedEventArgs(this.GetView().SystemId, false);
        // This raises NotifyValueChanged only; it does not update the cache.
        valueChanged.ValueList.Add(new ValueChange(referenceIdentifier, this.WorkspaceHandle, source, value, context));
        this.RaiseValueChanged(valueChanged);
    }

    /// <summary>
    /// Forces a set value.
    /// </summary>
    /// <param name="referenceIdentifier">Reference identifier of the value or method to set or create.</param>
    /// <param name="value">Value to create in cache.</param>
    /// <param name="context">The context.</param>
    /// <param name="forBuiltinSaveValues">If true it is for save values.</param>
    /// <returns>Return a status.</returns>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException">
    /// Thrown if the variable could neither be found nor created in the storage.
    /// </exception>
    private Status WriteValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, object value, bool forBuiltinSaveValues)
    {
        IVariable variable;
        variable = (IVariable)this.GetWorkspaceStorage().Get(this.GetView().SystemId, referenceIdentifier);
        if (variable == null)
        {
            // A reference that is not yet stored is created before the write.
            variable = (IVariable)this.GetWorkspaceStorage().Create(this.GetView().SystemId, referenceIdentifier, this.DataSource, this.EddService, context);
        }

        if (variable == null)
        {
            // A variable that can be neither found nor created fails the whole WriteValues call,
            // because this exception is not caught there.
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.VariableWriteNotAllowed), string.Format("The referenced variable {0} is not found.", referenceIdentifier));
        }

        variable.ForceSetValue(this.GetView().SystemId, this.DataSource, this.EddService, referenceIdentifier, value, context);

        if (forBuiltinSaveValues)
        {
            // Builtin save values are also recorded in the call context, and only after the
            // variable has been set.
            this.CallContextManager.GetCallContext(context.CallHandle).PutValueToBuiltinSaveValuesStorage(referenceIdentifier, value);
        }

        return new ConfigurationStatus();
    }
    #endregion
    #endregion

    #region methods I have no idea what to do with.
    /// <summary>
    ///  Writes the values to the source data source.
    /// </summary>
    /// <param name="writeValueList">Contains the references, values to write.</param>
    /// <param name="systemId">Receives the systemId associated with this call.</param>
    /// <param name="context">Receives the call context information.</param>
    /// <param name="forBuiltinSaveValues">Receives true if the writes are through builtIn Reads else False.</param>
    /// <param name="shouldTrySyncCcc">Receives true if we should try to Sync CCC after a write else False.</param>
    /// <returns>Returns the List of WriteValueInfoResult for the write.</returns>
    public List<WriteValueInfoResult> WriteValues(SystemId systemId, List<WriteValueInfo> writeValueList, CallHandleContext context, bool forBuiltinSaveValues, bool shouldTrySyncCcc)
    {            
        List<WriteValueInfoResult> results = new List<WriteValueInfoResult>();

        foreach (var request in writeValueList)
        {
            // Results follow the order of writeValueList. An exception from one write stops the
            // remaining writes, and no results are returned.
            Status status = this.WriteValue(request.ValueIdentifier, context, request.Value, forBuiltinSaveValues);
            results.Add(new WriteValueInfoResult(request, status));
        }

        return results;
    }

    /// <summary>
    /// Not used at the Offline level.
    /// </summary>
    public uint GetListCount(IdedNonValueItemReferenceIdentifier listRid, SystemId systemId, CallHandleContext context)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Not used at the Offline level.
    /// </summary>
    public void ListInsert(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context, System.Collections.Generic.IList<WriteValueInfo> valuePairs)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Not used at the Offline level.
    /// </summary>
    public void ListDeleteElementAt(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Not used at the Offline level.
    /// </summary>
    public Status LockCommunication(SystemId systemId, CallHandleContext context)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Not used at the Offline level.
    /// </summary>
    public Status UnlockCommunication(SystemId systemId, CallHandleContext context)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Begins an asynchronous operation to send a request to the EDD service. Not supported.
    /// </summary>
    /// <param name="requestPayload">Specifies the request payload to sent. See class 
    /// documentation for format.</param>
    /// <param name="context">The context for the call.</param>
    /// <param name="callback">Specifies a callback to invoke when the request completes.</param>
    /// <param name="state">Specifies the state to pass to the callback.</param>
    /// <returns>Not used at the moment.</returns>
    public IAsyncResult BeginSendSourceRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, object state)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Ends the asynchronous operation. Not supported.
    /// </summary>
    /// <param name="ar">Receives the async result given when the asynchronous send request method was called.</param>
    /// <returns>Returns the Response.</returns>
    public SendCommRequestSourceValueResult EndSendSourceRequest(IAsyncResult ar)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Send a raw communications request. Not supported.
    /// </summary>
    /// <param name="request">Specifies the request to send.</param>
    /// <param name="context">The context for the call.</param>
    /// <param name="callback">The callback delegate.</param>
    /// <param name="state">An object state passed in by the client so that when the function is called back, the client can make use of the state object.</param>
    /// <returns>Nothing passed back unless the EndSendSourceRawRequest returns.</returns>
    public IAsyncResult BeginSendSourceRawRequest(RequestBase request, CallHandleContext context, AsyncCallback callback, object state)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Ends the asynchronous operation given by BeginSendRequest. Not supported.
    /// </summary>
    /// <param name="ar">Receives the async result given when the asynchronous send request method was called.</param>
    /// <returns>Returns the status of the request.</returns>
    public SendRequestResult EndSendSourceRawRequest(IAsyncResult ar)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Invalidates a transfer config workspace, this would be called when the datasource of the workspace is being offlined.
    /// </summary>
    /// <param name="context">Information for the call.</param>
    /// <exception cref="System.NotSupportedException">Always thrown.</exception>
    public void Invalidate(CallHandleContext context)
    {
        throw new System.NotSupportedException();
    }
    #endregion
}

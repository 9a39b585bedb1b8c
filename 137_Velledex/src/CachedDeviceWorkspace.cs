using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Device workspace that caches parameter values and tracks configuration changes of the device.
/// </summary>
public partial class CachedDeviceWorkspace : WorkspaceBase, IDeviceWorkspace, IWritableWorkspace, IWorkspace, IDataNotification, IDisposable, IDataSource
{
    #region Variables

    /// <summary>
    /// Reference to the Notification service
    /// </summary>
    private readonly INotificationService notificationService;

    /// <summary>
    /// Monitors the configuration changes in the device.
    /// </summary>
    private IConfigChangeMonitor configChangeMonitor;

    /// <summary>
    /// Defines the DataItemFactory
    /// </summary>
    private readonly IDataItemFactory dataItemFactory;

    /// <summary>
    /// Delegate for the notification event when scan device progress gets changed
    /// </summary>
    private Action completionCallback;

    /// <summary>
    /// Pending scan device operations
    /// </summary>
    private readonly List<AsyncResult<ScanDeviceResult>> pendingScans;

    /// <summary>
    /// Reference to Config Activity Manager
    /// </summary>
    private readonly IConfigActivityManager configActivityManager;

    /// <summary>
    /// Thread pool for making asynchronous calls
    /// </summary>
    private readonly IPrivateThreadPool2 privateThreadPool;

    /// <summary>
    /// Call context used for the invalidate cache check
    /// </summary>
    private readonly DefaultCallContext callContext;

    /// <summary>
    /// The event facilitator
    /// </summary>
    private readonly IEventFacilitator eventFacilitator;

    /// <summary>
    /// Token of the invalidate cache subscription
    /// </summary>
    private readonly SubscriptionToken subscriptionToken;

    /// <summary>
    /// Reference to the configuration change counter service.
    /// </summary>
    private readonly IConfigChangeCounterService configChangeCounterService;

    /// <summary>
    /// Scannable data source whose progress events are forwarded, if any.
    /// </summary>
    private readonly IScannable scannableDataSource;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="CachedDeviceWorkspace" /> class.
    /// </summary>
    /// <param name="dataSource">The data source used to access the device.</param>
    /// <param name="eddService">The EDD service.</param>
    /// <param name="view">The core configuration element context view.</param>
    /// <param name="defaultValueResolver">The default value resolver to use.</param>
    /// <param name="logger">The logger to be used by the configuration manager.</param>
    /// <param name="configurationSettings">The configuration settings to use.</param>
    /// <param name="workspaceStorage">Storage for parameter values used by the workspace.</param>
    /// <param name="resolverLocator">The resolver locator.</param>
    /// <param name="notificationService">The notification service.</param>
    /// <param name="callContextManager">The call context manager.</param>
    /// <param name="circularDependencyChecker">The object that check for circular dependencies.</param>
    /// <param name="configChangeMonitor">load configuration monitoring</param>
    /// <param name="actionHandler">To handle actions</param>
    /// <param name="dataItemFactory">DataItemFactory to use for creating IDataItems from the SourceValues.</param>
    /// <param name="configActivityManager">Activity Manager object instance</param>
    /// <param name="userContextFactory">Factory for creation of user context</param>
    /// <param name="threadPool">Thread pool for making asynchronous calls</param>
    /// <param name="configChangeCounterService">The configuration change counter service</param>
    /// <param name="eventFacilitator">The event facilitator</param>
    public CachedDeviceWorkspace(
        IDataSource dataSource,
        IEddService eddService,
        IView view,
        IDefaultValueResolver defaultValueResolver,
        ILogger logger,
        IConfigurationSettings configurationSettings,
        IWorkspaceStorage workspaceStorage,
        IAttributeResolverLocator resolverLocator,
        INotificationService notificationService,
        ICallContextManager callContextManager,
        ICircularDependencyChecker circularDependencyChecker,
        IConfigChangeMonitor configChangeMonitor,
        IActionHandler actionHandler,
        IDataItemFactory dataItemFactory,
        IConfigActivityManager configActivityManager,
        IUserContextFactory userContextFactory,
        IPrivateThreadPool2 threadPool,
        IEventFacilitator eventFacilitator,
        IConfigChangeCounterService configChangeCounterService)
        : base(
        dataSource,
        eddService,
        view,
        defaultValueResolver,
        logger,
        configurationSettings,
        workspaceStorage,
        resolverLocator,
        callContextManager,
        circularDependencyChecker,
        WorkspaceId.Device,
        actionHandler)
    {
        // Both the notification service and the change monitor are required; other dependencies
        // are not checked here.
        if (notificationService == null)
        {
            throw new ArgumentNullException("notificationService");
        }

        this.notificationService = notificationService;

        if (configChangeMonitor == null)
        {
            throw new ArgumentNullException("configChangeMonitor");
        }

        this.configChangeMonitor = configChangeMonitor;
        // The monitor handler is attached here and detached in Dispose; the monitor is released
        // together with this workspace.
        this.configChangeMonitor.NotifyValueChanged += this.OnNotifyValueChanged;
        this.dataItemFactory = dataItemFactory;
        this.configActivityManager = configActivityManager;
        this.privateThreadPool = threadPool;
        this.configChangeCounterService = configChangeCounterService;
        // Only data sources that support scanning raise progress events, which are forwarded to
        // ScanDeviceProgressChangedNotifyEvent subscribers.
        if (dataSource is IScannable)
        {
            this.scannableDataSource = (IScannable)dataSource;
            this.scannableDataSource.ScanDeviceProgressChangedNotifyEvent += this.InvokeCompletionCallback;
        }

        this.pendingScans = new List<AsyncResult<ScanDeviceResult>>();
        this.callContext = new DefaultCallContext(userContextFactory.CreateUserContext(), "Invalidate Cache check");
        this.eventFacilitator = eventFacilitator;
        // The subscription token is kept so Dispose can unsubscribe with the same system id;
        // IsViewMatch limits the events handled to this view.
        subscriptionToken = this.eventFacilitator.Subscribe<InvalidateCacheEventArgs>(this.GetView().SystemId, this.OnInvalidateCache, this.IsViewMatch);
    }

    /// <summary>
    /// Occurs when the scan device progress gets changed.
    /// </summary>
    public event Action ScanDeviceProgressChangedNotifyEvent
    {
        add
        {
            // Lock-free subscribe: the combined delegate is written only if the field still holds
            // the snapshot; if another thread changed it meanwhile, the loop retries with the
            // newer value so no handler is lost.
            Action current = this.completionCallback;
            Action previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(ref this.completionCallback, (Action)Delegate.Combine(previous, value), previous);
            }
            while (current != previous);
        }

        remove
        {
            // Lock-free unsubscribe, mirroring add: the removal is retried against the latest
            // delegate until no other thread has swapped the field in between.
            Action current = this.completionCallback;
            Action previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(ref this.completionCallback, (Action)Delegate.Remove(previous, value), previous);
            }
            while (current != previous);
        }
    }

    /// <summary>
    /// Cache-invalidation events go through the same path as monitor value changes.
    /// </summary>
    private void OnInvalidateCache(InvalidateCacheEventArgs valueChange)
    {
        this.OnNotifyValueChanged(valueChange);
    }

    #region IDisposable Support

    /// <summary>
    /// Releases the configuration change monitor and the invalidate cache subscription.
    /// </summary>
    public void Dispose()
    {
        // The base workspace is disposed first, then the monitor and the invalidate-cache
        // subscription are released.
        base.Dispose();

        if (this.configChangeMonitor != null)
        {
            this.configChangeMonitor.NotifyValueChanged -= this.OnNotifyValueChanged;
            this.configChangeMonitor.Dispose();
            // Clearing the field keeps a second Dispose from detaching or disposing the monitor
            // again.
            this.configChangeMonitor = null;
        }
        if (eventFacilitator != null)
        {
            eventFacilitator.Unsubscribe<InvalidateCacheEventArgs>(this.GetView().SystemId, subscriptionToken);
        }

        if (this.scannableDataSource != null)
        {
            this.scannableDataSource.ScanDeviceProgressChangedNotifyEvent -= this.InvokeCompletionCallback;
        }
    }

    #endregion

    /// <summary>
    /// Decides whether a value change differs from the cached variable in value or quality, and
    /// logs old and new value and quality whenever it does.
    /// </summary>
    private bool ShouldPropagateChange(ValueChange value)
    {
        // Propagation is the default: an uncached variable or a change without a value is always
        // passed on.
        bool shouldPropagate = true;
        IdedValueItemReferenceIdentifier fullVariableReferenceIdentifier = value.ReferenceIdentifier;

        IVariable variable = this.GetWorkspaceStorage().Get(this.GetView().SystemId, fullVariableReferenceIdentifier) as IVariable;
        if (variable == null)
        {
            return shouldPropagate;
        }

        object valueObject = variable.GetValue(fullVariableReferenceIdentifier);
        SourceValue sourceValue = value.Value;
        if (sourceValue == null)
        {
            return shouldPropagate;
        }

        DataQuality quality = variable.GetValueAttribute<DataQuality>(ValueAttributeNameEnum.Quality);

        // A usable incoming value that equals the cached value while the cache is marked
        // RefreshPending is the refresh arriving, not a change, so it is not propagated.
        if (sourceValue.Quality.IsUsable && quality.Quality == QualityEnum.RefreshPending && base.AreValuesEqual(valueObject, sourceValue.Data))
        {
            shouldPropagate = false;
        }
        else if (!sourceValue.Quality.IsUsable)
        {
            shouldPropagate = !quality.Equals(sourceValue.Quality);
        }
        else if (quality.Equals(sourceValue.Quality))
        {
            shouldPropagate = !base.AreValuesEqual(valueObject, sourceValue.Data);
        }

        if (shouldPropagate)
        {
            var logEntry = new LogEntry(
                       string.Format("Variable {0} has a new value", fullVariableReferenceIdentifier),
                       new List<string> { "General", "ConfigurationManager", "ParamCache" },
                       null,
                       TraceEventType.Information);
            logEntry.ExtendedProperties.Add("Old Value", valueObject);
            logEntry.ExtendedProperties.Add("Old Quality", quality);
            logEntry.ExtendedProperties.Add("Old Secondary Quality", quality.SecondaryQuality);
            logEntry.ExtendedProperties.Add("New Value", sourceValue.Data);
            logEntry.ExtendedProperties.Add("New Quality", sourceValue.Quality);
            logEntry.ExtendedProperties.Add("New Secondary Quality", sourceValue.Quality.SecondaryQuality);

            this.logger.Log(logEntry);
        }

        return shouldPropagate;
    }

    /// <summary>
    /// Marks every cached variable that the EDD service reports as depending on the changed
    /// variable as RefreshPending, so it is read again from the device.
    /// </summary>
    private void MarkRefreshPending(ValueChange value, List<ValueChange> changes)
    {
        ReferenceIdentifierBuilder referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
        IdedValueItemReferenceIdentifier fullVariableReferenceIdentifier = value.ReferenceIdentifier;

        //// Get all the variables which are relation nodes from cache
        var eddServiceReferenceIdentifiers = this.GetEddService().GetUpdateRefIds(value.Context, fullVariableReferenceIdentifier);

        foreach (var eddServiceReferenceIdentifier in eddServiceReferenceIdentifiers)
        {
            var valueAccessKey = referenceIdentifierBuilder.MakeValueAccessKey(eddServiceReferenceIdentifier.AttributeAccessKey);
            var valueItemKey = referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(eddServiceReferenceIdentifier.ResolvedItemType, eddServiceReferenceIdentifier.AttributeAccessKey, valueAccessKey);

            //// Variables that are changed themselves are not marked.
            if (changes.Any(change => valueItemKey.Equals(change.ReferenceIdentifier)))
            {
                continue;
            }

            var cachedVariable = this.GetWorkspaceStorage().Get(this.GetView().SystemId, valueItemKey) as IVariable;
            // Dependents that are not in the cache have nothing to mark.
            if (cachedVariable == null)
            {
                continue;
            }

            DataQuality cachedQuality = cachedVariable.GetValueAttribute<DataQuality>(ValueAttributeNameEnum.Quality);
            if (cachedQuality == null)
            {
                // The pending quality is built from the cached quality's additional information,
                // so a missing quality stops the marking instead of losing that information.
                throw new NullReferenceException("Quality for cached variable is null");
            }

            // Disturbed is given as the fallback quality, and the secondary information of the old
            // quality is kept.
            DataQuality refreshPendingQuality = new DataQuality(QualityEnum.RefreshPending, cachedQuality.AdditionalInformation, QualityEnum.Disturbed);
            cachedVariable.SetValueAttribute(ValueAttributeNameEnum.Quality, refreshPendingQuality);
            var logEntry = new LogEntry(
                        string.Format("Variable {0} is marked as RefreshPending", valueItemKey),
                        new List<string> { "General", "ConfigurationManager", "ParamCache" },
                        null,
                        TraceEventType.Information);
            logEntry.ExtendedProperties.Add("Variable", valueItemKey);
            logEntry.ExtendedProperties.Add("Refresh Relation Variable", value.ReferenceIdentifier);
            logEntry.ExtendedProperties.Add("SourceValue", value.Value);
            this.logger.Log(logEntry);
        }
    }
}

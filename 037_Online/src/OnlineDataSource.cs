/*
 * Reads device parameter values for an online data source and handles requests to clear a device's
 * configuration-change flag. The constructor checks and stores its collaborators, subscribes to
 * the clear-flag service and hooks scan completion into a lock-free event. Each clear-flag request
 * opens a call context on the device workspace, clears the flag and destroys the context in a
 * finally block. ReadSourceValue takes the item id from the reference identifier's last key
 * element and gates the read through CanReadItem and the parameter provider's CanRead. It wraps
 * either the read value or a failure status in a GetSourceValueResult.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SourceValue = Velledex.CCS.Fdi.Core.SourceValue;

public partial class OnlineDataSource : IOnlineDataSource, IDataSource, IDataNotification, IDisposable, IScannable
{
    #region Fields

    private readonly IConfigChangeCounterService configChangeCounterService;
    private readonly IClearConfigChangeFlagService clearConfigChangeFlagService;
    private ILogger logger;
    private readonly IConfigurationSettings configurationSettings;
    private IEddService eddService;
    /// <summary>
    /// Holds the constructor's requestManager argument; it is protected, so derived classes use it
    /// directly.
    /// </summary>
    protected IItemValueProvider ItemResolver;
    private IWriteHandler requestTranslator;
    private ICommunicationManager communicationManager;
    private IWorkspaceDirector workspaceDirector;
    private ILocalWorkspaceStorage localWorkspace;
    private ICircularDependencyChecker circularDependencyChecker;
    private IDdParamValueProvider ddParamValueProvider;
    private ICommunicationLockingManager communicationLockingManager;
    protected readonly IDefaultValueResolver DefaultValueResolver;
    private readonly ICommitActions commitActions;
    private readonly IAttributeResolverLocator attributeResolverLocator;
    private readonly IScanDeviceController scanController;
    private readonly IPrivateThreadPool2 threadPool;
    private readonly DefaultCallContext defaultCallContext;
    private Action<ValueChangedEventArgs> valueChangedHandler;
    private Action<ValueChangedEventArgs> valueChangedCallback;

    /// <summary>
    /// Logger is the only property here with a public setter, so callers can replace the logger
    /// after construction; the other properties can be set only inside this class.
    /// </summary>
    public ILogger Logger
    {
        get => logger;
        set => logger = value;
    }
    public IEddService EddService
    {
        get => eddService;
        private set => eddService = value;
    }
    public IWriteHandler Translator
    {
        get => requestTranslator;
        private set => requestTranslator = value;
    }
    public ICommunicationManager CommunicationManager
    {
        get => communicationManager;
        private set => communicationManager = value;
    }
    public IWorkspaceDirector WorkspaceDirector
    {
        get => workspaceDirector;
        private set => workspaceDirector = value;
    }
    public ILocalWorkspaceStorage LocalStorage
    {
        get => localWorkspace;
        private set => localWorkspace = value;
    }
    /// <summary>
    /// Has no access modifier, so it is private like its backing field.
    /// </summary>
    ICircularDependencyChecker DependencyChecker
    {
        get => circularDependencyChecker;
        set => circularDependencyChecker = value;
    }
    public IDdParamValueProvider ParamValueProvider
    {
        get => ddParamValueProvider;
        private set => ddParamValueProvider = value;
    }
    public ICommunicationLockingManager LockingManager
    {
        get => communicationLockingManager;
        private set => communicationLockingManager = value;
    }

    /// <summary>
    /// Backing delegate for ScanDeviceProgressChangedNotifyEvent; it is null while nothing is
    /// subscribed and changes only through the compare-and-swap loops below.
    /// </summary>
    private Action completionCallback;

    public event Action ScanDeviceProgressChangedNotifyEvent
    {
        add
        {
            var oldHandler = completionCallback;
            Action comparand;
            do
            {
                comparand = oldHandler;
                // Delegate.Combine builds a new delegate and leaves comparand untouched, so any
                // thread still holding the old list sees it unchanged.
                var newHandler = (Action)Delegate.Combine(comparand, value);
                // CompareExchange installs newHandler only if the field still holds comparand, and
                // returns what the field held. If another thread subscribed in between, the loop
                // rebuilds from that value and retries, so no handler is lost. For example,
                // threads A and B both read null and B stores B first; A's exchange then returns
                // B, and A retries and stores B+A.
                oldHandler = Interlocked.CompareExchange(ref completionCallback, newHandler, comparand);
            }
            while (!ReferenceEquals(oldHandler, comparand));
        }
        remove
        {
            var oldHandler = completionCallback;
            Action comparand;
            do
            {
                comparand = oldHandler;
                // Delegate.Remove drops the last occurrence of value. If value is not subscribed,
                // the result equals comparand; removing the only handler leaves null.
                var newHandler = (Action)Delegate.Remove(comparand, value);
                oldHandler = Interlocked.CompareExchange(ref completionCallback, newHandler, comparand);
            }
            while (!ReferenceEquals(oldHandler, comparand));
        }
    }
    #endregion

    #region constructors       
    public OnlineDataSource(
        ILogger logger,
        IConfigurationSettings configurationSettings,
        IWorkspaceDirector workspaceDirector,
        IEddService eddService,
        IItemValueProvider requestManager,
        IWriteHandler requestTranslator,
        ICommunicationManager communicationManager,
        ICommunicationLockingManager commLockManager,
        ILocalWorkspaceStorage localWorkspaceStorage,
        ICircularDependencyChecker circularDependencyChecker,
        IDdParamValueProvider ddParamValueProvider,
        IConfigChangeCounterService configChangeCounterService,
        IClearConfigChangeFlagService clearConfigChangeFlagService,
        IDefaultValueResolver defaultValueResolver,
        ICommitActions commitActions,
        IAttributeResolverLocator attributeResolverLocator,
        IScanDeviceController scanController,
        IUserContextFactory userContextFactory,
        IPrivateThreadPool2 threadPool
        )
    {
        // These checks run before any field is set or any event is subscribed, so a rejected
        // argument leaves no handler registered on the clear-flag service or the scan controller.
        if (logger == null) throw new ArgumentNullException("logger");
        if (eddService == null) throw new ArgumentNullException("eddService");
        if (workspaceDirector == null) throw new ArgumentNullException("workspaceDirector");
        if (requestManager == null) throw new ArgumentNullException("requestManager");
        if (requestTranslator == null) throw new ArgumentNullException("requestTranslator");
        if (communicationManager == null) throw new ArgumentNullException("communicationManager");
        if (circularDependencyChecker == null) throw new ArgumentNullException("circularDependencyChecker");
        if (ddParamValueProvider == null) throw new ArgumentNullException("ddParamValueProvider");
        if (commLockManager == null) throw new ArgumentNullException("commLockManager");
        if (configChangeCounterService == null) throw new ArgumentNullException("configChangeCounterService");
        if (commitActions == null) throw new ArgumentNullException(nameof(commitActions));

        this.attributeResolverLocator = attributeResolverLocator;
        this.scanController = scanController;
        this.threadPool = threadPool;

        this.configurationSettings = configurationSettings;
        Logger = logger;
        EddService = eddService;
        ItemResolver = requestManager;
        Translator = requestTranslator;
        WorkspaceDirector = workspaceDirector;
        CommunicationManager = communicationManager;
        LocalStorage = localWorkspaceStorage;
        DependencyChecker = circularDependencyChecker;
        ParamValueProvider = ddParamValueProvider;
        LockingManager = commLockManager;
        this.configChangeCounterService = configChangeCounterService;
        DefaultValueResolver = defaultValueResolver;
        this.commitActions = commitActions;

        this.clearConfigChangeFlagService = clearConfigChangeFlagService;
        // From here on, each request raised by the clear-flag service runs
        // OnClearConfigChangeFlagRequested on this instance.
        this.clearConfigChangeFlagService.NotifyClearConfigChangeFlagRequested += OnClearConfigChangeFlagRequested;
        var logEntry = new LogEntry("OnlineDataSource created", new List<string>() { "General", "LifetimeManagement" }, null, TraceEventType.Information);
        // Scan completion from the scan controller is forwarded to the
        // ScanDeviceProgressChangedNotifyEvent subscribers.
        scanController.AddCompletedHandler(InvokeCompletionCallback);
        this.Logger.Log(logEntry);

        // This context is passed to every call context created in
        // OnClearConfigChangeFlagRequested.
        defaultCallContext = new DefaultCallContext(userContextFactory.CreateUserContext(), "clear config flag");
    }
    #endregion

    private void OnClearConfigChangeFlagRequested(ClearConfigChangeFlagRequestedEventArgs e)
    {
        // The call context targets the workspace found by the fixed device workspace id, which the
        // director resolves first to a handle and then to a workspace.
        var callHandleContext =
        WorkspaceDirector.CallContextManager.CreateCallContext
            (WorkspaceDirector.GetWorkspace(WorkspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device)),
                           defaultCallContext,
                            "clear config flag");

        try
        {
            ClearConfigChangeFlag(callHandleContext);
        }
        finally
        {
            // Destroying the context in finally releases the call handle even when
            // ClearConfigChangeFlag throws, so failed requests do not leave contexts open.
            WorkspaceDirector.CallContextManager.DestroyCallContext(callHandleContext.CallHandle, "config flag cleared");
        }
    }

    /// <summary>
    /// Returns the string representation of the given reference identifier.
    /// Since attribute access identifiers do not contain the attribute word, it is obtained
    /// by calling the correct function.
    /// </summary>
    private string GetReferenceKey(ReferenceIdentifier referenceIdentifier)
    {
        if (referenceIdentifier is IDdAttributeAccessIdentifier)
            return ((IDdAttributeAccessIdentifier)referenceIdentifier).GetAttributeAccessKeyAsString();
        return referenceIdentifier.ToString();
    }

    private GetSourceValueResult ReadSourceValue(GetSourceValueSpecifier getSourceValueSpecifier,
                                         CallHandleContext callHandleContext)
    {
        IdedValueItemReferenceIdentifier refId = getSourceValueSpecifier.ReferenceIdentifier
                                                 as IdedValueItemReferenceIdentifier;
        // isValue decides whether the CanReadItem check applies; it starts true, so every item is
        // checked unless one of the exceptions below matches.
        bool isValue = true;

        if (Translator.ValueType == typeof(HartProtocol))
        {
            // With the HART protocol translator, the burst mode select, burst command number and
            // polling address identifiers skip CanReadItem, but they must still pass
            // ParamValueProvider.CanRead further down.
            if (refId.ValueAccessKeyEquals(Constants.BurstModeSelectRefId)
                || refId.ValueAccessKeyEquals(Constants.BurstCommandNumberRefId)
                || refId.ValueAccessKeyEquals(Constants.PollingAddressRefId))
            {
                isValue = false;
            }
        }

        if (isValue && !CanReadItem(refId, callHandleContext))
        {
            // A null result means the item may not be read. This differs from the result with a
            // status that the catch block returns when a read was attempted and failed.
            return null;
        }

        SystemId systemId = getSourceValueSpecifier.SystemId;
        // Only the last element of the value access key supplies the item id passed to the
        // parameter provider; earlier elements are not used for the read.
        uint itemId = refId.ValueAccessKey.KeyElements.Last().ItemId;

        if (!ParamValueProvider.CanRead(systemId, itemId))
        {
            return null;
        }

        try
        {
            // A successful read gets Good quality and the current UTC time as its timestamp.
            SourceValue readValue = new SourceValue(ParamValueProvider.ReadParamValue(systemId, itemId),
                new DataQuality(QualityEnum.Good),
                             System.DateTime.UtcNow);
            return (new GetSourceValueResult(readValue));
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so callers always get a result object for
            // a failed read.
            LogEntry logException =
                   new LogEntry("Exception caught while retrieving DdParamValueProvider.ReadParamValue", TraceEventType.Error);
            logException.ExtendedProperties.Add("Exception", ex);
            Logger.Log(logException);

            // The failed value is null, with OUTOFSERVICE quality carrying IdentificationFailed.
            // The enclosing result carries DsRequestFailed, so callers see a status both on the
            // result and on the value.
            SourceValue failedValue = new SourceValue(null, new DataQuality(QualityEnum.OUTOFSERVICE, new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.IdentificationFailed), QualityEnum.Good), System.DateTime.UtcNow);
            return (new GetSourceValueResult(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DsRequestFailed), failedValue));
        }
    }

}

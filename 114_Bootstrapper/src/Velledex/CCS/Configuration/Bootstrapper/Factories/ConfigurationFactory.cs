using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Configuration.Bootstrapper.Events;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.ActionHandler;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Common.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Common.EventFacilitator;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.BitEnumValueModificationRule;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
using Velledex.CCS.Configuration.Common.Interfaces.PublishSubscribe;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceDirector;
using Velledex.CCS.Configuration.Common.PublishSubscribe;
using Velledex.CCS.Configuration.EddWrapperSupport;
using Velledex.CCS.Configuration.EddWrapperSupport.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Blocks;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Features;
using Velledex.CCS.Configuration.EddWrapperSupport.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Parameter;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperBlockReference;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperReference;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperResolvers;
using Velledex.CCS.Configuration.Implementation;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Configuration.Protocol.FF;
using Velledex.CCS.Configuration.Protocol.Gpe;
using Velledex.CCS.Configuration.Protocol.Hart;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories;

public class ConfigurationFactory : IConfigurationFactory
{
    private readonly ILogger _logger;
    private readonly IDeviceInformationService _deviceInformationService;
    private readonly IPackageService _packageService;
    private readonly ICircularDependencyChecker _circularDependencyChecker;
    private readonly IItemSpecResolver _itemSpecResolver;
    private readonly IEddWrapperItemTypeResolver _eddWrapperItemTypeResolver;
    private readonly IAttributeNameResolver _attributeNameResolver;
    private readonly IBlockManagement _blockManagement;
    private readonly IWrapperInfoResolver _wrapperInfoResolver;
    private readonly IAttributeValueResolverLocator _attributeValueResolverLocator;
    private readonly IFeatureTypeResolver _featureTypeResolver;
    private readonly IRequestDefinitionEnumerableResolver _requestDefinitionEnumerableResolver;
    private readonly ICommandDataItemResolver _commandDataItemResolver;
    private readonly ICommandTransactionFactory _commandTransactionFactory;
    private readonly IEddServiceWrapperReferenceFactory _eddServiceWrapperReferenceFactory;
    private readonly IEddServiceBlockWrapperReferenceFactory _eddServiceWrapperBlockReferenceFactory;
    private readonly IEddServiceWrapperBlockReferenceListFactory _eddServiceWrapperBlockReferenceListFactory;
    private readonly IFeatureValueResolverLocator _featureValueResolverLocator;
    private readonly IAttributeValueErrorHandlerLocator _attributeValueErrorHandlerLocator;
    private readonly IArithmeticOperatorFactory _arithmeticOperatorFactory;
    private readonly IAttributeRetrievalTaskDistributer _attributeRetrievalTaskDistributer;
    private readonly IParameterTypeResolver _parameterTypeResolver;
    private readonly IReferenceBuilderLocator _referenceBuilderLocator;
    private readonly IConfigurationSettings _configurationSettings;
    private readonly INotificationService _notificationService;
    private readonly ISyncServiceFactory _syncServiceFactory;
    private readonly IDefaultValueRuleLocator _defaultValueRuleLocator;
    private readonly IEnumerable<IDataSourceProvider> _dataSourceProviders;
    private readonly IExternalDefaultValueResolver _externalDefaultValueResolver;
    private readonly IConfigChangeMonitorFactory _changeMonitorFactory;
    private readonly IDynamicVariableSchedulerFactory _dynamicVariableSchedulerFactory;
    private readonly IUserContextFactory _userContextFactory;
    private readonly IPrivateThreadPool2 _threadpool;
    private readonly IBitEnumValueModificationRuleLocator _bitEnumValueModificationRuleLocator;
    private readonly IProtocolRuleLocator _protocolRuleLocator;
    private readonly IDdHeaderResolver _ddHeaderResolver;
    private readonly IActionModifierFactory _actionModifierFactory;
    private readonly IEventFacilitator _eventFacilitator;
    private readonly IConfigChangeCounterServiceFactory _changeCounterServiceFactory;

    /// <summary>
    /// This field is not readonly so OverrideWrapperFactory can swap it. Each EddService is handed
    /// whichever factory is set when CreateConfiguration runs, and earlier configurations keep
    /// their own.
    /// </summary>
    private IWrapperFactory _wrapperFactory;

    public void OverrideWrapperFactory(IWrapperFactory factory)
    {
        _wrapperFactory = factory;
    }

    /// <summary>
    /// The shared resolvers, locators and builders are built once here and reused by every
    /// configuration this factory creates. Per-device objects are built in CreateConfiguration.
    /// </summary>
    public ConfigurationFactory(
        ILogger logger, 
        IDeviceInformationService deviceInformationService, 
        IPackageService packageService, 
        INotificationService notificationService, 
        ISyncServiceFactory syncServiceFactory, 
        IConfigurationSettings configurationSettings, 
        IBlockManagement blockManagement,
        IEnumerable<IDataSourceProvider> dataSourceProviders,
        IExternalDefaultValueResolver externalDefaultValueResolver,
        IConfigChangeMonitorFactory changeMonitorFactory,
        IDefaultValueRuleLocator defaultValueRuleLocator,
        IBitEnumValueModificationRuleLocator bitEnumValueModificationRuleLocator,
        IProtocolRuleLocator protocolRuleLocator,
        IDynamicVariableSchedulerFactory dynamicVariableSchedulerFactory,
        IUserContextFactory userContextFactory,
        IPrivateThreadPool2 threadpool,
        IActionModifierFactory actionModifierFactory,
        IConfigChangeCounterServiceFactory changeCounterServiceFactory,
        IEventFacilitator eventFacilitator)
    {
        _logger = logger;
        _deviceInformationService = deviceInformationService;
        _packageService = packageService;
        _notificationService = notificationService;
        _syncServiceFactory = syncServiceFactory;
        _configurationSettings = configurationSettings;
        _blockManagement = blockManagement;
        _dataSourceProviders = dataSourceProviders;
        _externalDefaultValueResolver = externalDefaultValueResolver;
        _changeMonitorFactory = changeMonitorFactory;
        _defaultValueRuleLocator = defaultValueRuleLocator;
        _bitEnumValueModificationRuleLocator = bitEnumValueModificationRuleLocator;
        _protocolRuleLocator = protocolRuleLocator;
        _dynamicVariableSchedulerFactory = dynamicVariableSchedulerFactory;
        _userContextFactory = userContextFactory;
        _threadpool = threadpool;
        _actionModifierFactory = actionModifierFactory;
        _changeCounterServiceFactory = changeCounterServiceFactory;

        _requestDefinitionEnumerableResolver = new RequestDefinitionEnumerableResolver();
        _parameterTypeResolver = new ParameterTypeResolver();
        _commandDataItemResolver = new CommandDataItemResolver(_parameterTypeResolver, _requestDefinitionEnumerableResolver);
        _commandTransactionFactory = new CommandTransactionFactory();
        _eddServiceWrapperReferenceFactory = new EddServiceWrapperReferenceFactory();
        _eddServiceWrapperBlockReferenceFactory = new EddServiceWrapperBlockReferenceFactory();
        _eddServiceWrapperBlockReferenceListFactory = new EddServiceWrapperBlockReferenceListFactory();

        var attributeValueResolvers = new List<IAttributeValueResolver>
        {
            new AxisScalingValueResolver(),
            new ChartTypeValueResolver(),
            new ClassValueResolver(),
            new HandlingValueResolver(),
            new HeightAndWidthValueResolver(),
            new LineTypeValueResolver(),
            new MenuStyleValueResolver(),
            new NonEnumerableAttributeValueResolver(),
            new OrientationValueResolver(),
            new TimeScaleAttributeValueResolver(),
            new VariableTypeValueResolver(),
            new WaveFormTypeValueResolver(),
        };

        _attributeValueResolverLocator = new AttributeValueResolverLocator(attributeValueResolvers);

        var featureValueResolvers = new List<IFeatureValueResolver>
            {
            new BitEnumOutputFeatureValueResolver(),
            new BitStatusClassFeatureValueResolver(),
            new FunctionalClassFeatureValueResolver(),
            new SimpleFeatureValueResolver(),
        };

        _featureValueResolverLocator = new FeatureValueResolverLocator(featureValueResolvers);
        _featureTypeResolver = new FeatureTypeResolver();
        _wrapperFactory = new WrapperFactory();
        _wrapperInfoResolver = new WrapperInfoResolver();
        _attributeNameResolver = new AttributeNameResolver(_logger);
        _eddWrapperItemTypeResolver = new EddWrapperItemTypeResolver();
        _itemSpecResolver = new ItemSpecResolver(_eddWrapperItemTypeResolver, _attributeNameResolver);

        var attributeValueErrorHandlers = new List<IAttributeValueErrorHandler>
        {
            new BasicAttributeValueErrorHandler(),
            new HandlingValueErrorHandler(),
            new LengthValueErrorHandler(),
            new MenuStyleValueErrorHandler(),
            new ValidityValueErrorHandler(),
            new VisibilityValueErrorHandler(),
        };

        _attributeValueErrorHandlerLocator = new AttributeValueErrorHandlerLocator(attributeValueErrorHandlers);

        _arithmeticOperatorFactory = new ArithmeticOperatorFactory();

        _attributeRetrievalTaskDistributer = new AttributeRetrievalTaskDistributer(_logger);

        var ddItemProviders = new List<IDdItemProvider>
        {
            new ActionItemFactory(),
            new AxisItemProvider(),
            new BitItemProvider(),
            new BlockItemFactory(),
            new ChartFactory(),
            new CollectionFactory(),
            new ColumnBreakFactory(),
            new ConstantItemFactory(),
            new DataPointsXValuesFactory(),
            new DataPointsYValuesFactory(),
            new DisplayItemsFactory(),
            new EditDisplayFactory(),
            new EditItemsFactory(),
            new ElementsFactory(),
            new ExitActionsFactory(),
            new FileItemFactory(),
            new GraphFactory(),
            new GridFactory(),
            new ImageFactory(),
            new InitActionsFactory(),
            new ItemsFactory(),
            new KeyPointsXValuesFactory(),
            new KeyPointsYValuesFactory(),
            new LinkFactory(),
            new ListFactory(),
            new MembersFactory(),
            new MenuFactory(),
            new PluginFactory(),
            new PostEditActionsFactory(),
            new PostReadActionsFactory(),
            new PostWriteActionsItemFactory(),
            new PreEditActionsItemFactory(),
            new PreReadActionsItemFactory(),
            new PreWriteActionsItemFactory(),
            new RecordItemFactory(),
            new ReferenceArrayItemFactory(),
            new RefreshActionsItemFactory(),
            new RefreshRelationItemFactory(),
            new RelationDependentParametersItemFactory(),
            new RelationDominantParametersItemFactory(),
            new RowBreakItemFactory(),
            new SourceItemFactory(),
            new TemplateFactory(),
            new UnitRelationItemFactory(),
            new ValueArrayItemFactory(),
            new VariableItemFactory(),
            new VectorItemFactory(),
            new VectorsItemFactory(),
            new WaveFormItemFactory(),
            new WriteAsOneItemFactory(),
            new WriteAsOneItemsFactory(),
            new XAxisItemFactory(),
            new YAxisDdItemFactory(),
        };

        IDdItemProviderLocator ddItemProviderLocator = new DdItemProviderLocator(ddItemProviders);

        var itemQualifierValueResolver = new ItemQualifierValueResolver();
        var indexedBaseReferenceBuilder = new IndexedReferenceBuilder(ddItemProviderLocator);

        var referenceBuilders = new List<IReferenceBuilder>
        {
            new ReferenceArrayReferenceBuilder(ddItemProviderLocator),
#if OVERLAPPING_REFERENCE_BUILDERS // 137's builders for these take item types AttributeKeywordReferenceBuilder takes too; the locator keys by item type
            new ElementReferenceBuilder(ddItemProviderLocator),
            new CollectionReferenceBuilder(ddItemProviderLocator),
#endif
            new ParameterReferenceBuilder(ddItemProviderLocator),
            new IndexedReferenceBuilder(ddItemProviderLocator),
            new ItemReferenceBuilder(ddItemProviderLocator, itemQualifierValueResolver),
            new MemberReferenceBuilder(ddItemProviderLocator, _eddWrapperItemTypeResolver, _eddWrapperItemTypeResolver),
#if OVERLAPPING_REFERENCE_BUILDERS
            new GenericReferenceBuilder(ddItemProviderLocator),
#endif
            new AttributeKeywordReferenceBuilder(ddItemProviderLocator),
#if OVERLAPPING_REFERENCE_BUILDERS
            new SimpleReferenceBuilder(ddItemProviderLocator),
#endif
            new BlockReferenceBuilder(ddItemProviderLocator),
            new IndexedReferenceBuilder2(ddItemProviderLocator, indexedBaseReferenceBuilder),
            new EnumerationReferenceBuilder(ddItemProviderLocator)
        };

        _ddHeaderResolver = new DdHeaderResolver();
        _referenceBuilderLocator = new ReferenceBuilderLocator(referenceBuilders);

        _circularDependencyChecker = new CircularDependencyChecker2(_logger);

        // Online views get a real scheduler bound to the view. Offline, templates and history
        // views get a scheduler that does nothing, because they have no live device values to
        // poll. Registration happens once per factory instance, so each view type must be
        // registered before Create is called for that view.
        _dynamicVariableSchedulerFactory.RegisterScheduler(typeof(DeviceOnlineView), o => new DynamicVariableScheduler(_configurationSettings, _logger, o, _userContextFactory));
        _dynamicVariableSchedulerFactory.RegisterScheduler(typeof(DeviceOfflineView), o => new DynamicVariableNopScheduler());
        _dynamicVariableSchedulerFactory.RegisterScheduler(typeof(TemplatesCurrentView), o => new DynamicVariableNopScheduler());
        _dynamicVariableSchedulerFactory.RegisterScheduler(typeof(HistoryView), o => new DynamicVariableNopScheduler());

        // A null facilitator from the container is replaced by a local default, so the field is
        // never null after construction.
        _eventFacilitator = eventFacilitator ?? new EventFacilitator();
    }

    /// <summary>
    /// Builds one configuration session for the view's device. Failures never escape as exceptions;
    /// they come back as a status on the result, with a null manager.
    /// </summary>
    public CreateConfigurationResult CreateConfiguration(CreateConfigurationSpecifier configurationSpecifier)
    {
        var latencyItem = new LatencyItem();
        latencyItem.Start();

        CreateConfigurationResult result;
        IConfigurationManager configurationManager = null;
        Status configurationStatus = null;
        var callContextManager = new CallContextManager(_logger);

        try
        {
            var defaultValueRule = _defaultValueRuleLocator.GetDefaultValueRule(configurationSpecifier.View);
            var blockHandleResolver = new BlockHandleResolver(); 

            // The protocol decides the value converter, the configuration rule and the transfer
            // operators, so an unknown protocol aborts the whole creation. The ArgumentException
            // is caught below and becomes UnrecoverableScenario.
            var getProtocolResult = _deviceInformationService.GetProtocol(configurationSpecifier.View.SystemId);

            if (!getProtocolResult.Status.IsSuccessful)
            {
                throw new ArgumentException("invalid protocol");
            }

            IProtocol protocol = getProtocolResult.Protocol;

            var valueConverter = new ParameterObjectValueConverter(protocol, _logger);

            var eddService = new EddWrapperSupport.EddService(
                _itemSpecResolver,
                _eddWrapperItemTypeResolver,
                _attributeNameResolver,
                _wrapperInfoResolver,
                _attributeValueResolverLocator,
                _logger,
                _wrapperFactory,
                _featureTypeResolver,
                _requestDefinitionEnumerableResolver,
                _commandDataItemResolver,
                _commandTransactionFactory,
                _eddServiceWrapperReferenceFactory, 
                _featureValueResolverLocator,
                defaultValueRule,
                _eddServiceWrapperBlockReferenceFactory,
                _eddServiceWrapperBlockReferenceListFactory,
                blockHandleResolver,
                valueConverter,
                _ddHeaderResolver,
                callContextManager);

            var hostDefaultValueResolver = new DefaultValueResolver(valueConverter, eddService, _logger);
            var scalingFactorResolver = new ScalingFactorResolver(eddService, _attributeValueErrorHandlerLocator, _logger);
            var floatScalingResolver = new ScalingValueResolver2(scalingFactorResolver, eddService, _logger);
            var configActivityManager = new ConfigActivityManager();

            IScaledWorkspaceDirector scaledWorkspaceDirector = new ScaledWorkspaceDirector(
                configurationSpecifier.View,
                floatScalingResolver,
                callContextManager,
                configActivityManager,
                _logger);

            var dynamicVariableScheduler = _dynamicVariableSchedulerFactory.Create(configurationSpecifier.View);
            var syncService = _syncServiceFactory.CreateSyncService(configurationSpecifier.View);

            var deviceFileSync = new DeviceFileSync(syncService, eddService, callContextManager, _logger, _userContextFactory);

            var fileDefaultValueResolver = new DeviceValueProvider(deviceFileSync);

            var listCountProvider = new ListCountProvider(eddService, _userContextFactory);

            var configRule = _protocolRuleLocator.LocateRule(protocol);

            var fallbackDefaultValueResolver = new DefaultValueResolver3(eddService, _arithmeticOperatorFactory, protocol, _logger);
            var defaultValueResolver =
                new DefaultValueResolver2(
                    configurationSpecifier.View.SystemId,
                    hostDefaultValueResolver,
                    fallbackDefaultValueResolver,
                    fileDefaultValueResolver,
                    _externalDefaultValueResolver,
                    listCountProvider,
                    eddService);

            var axisMinMaxResolver = new AxisMinMaxResolver(eddService, _attributeValueErrorHandlerLocator, _logger, scaledWorkspaceDirector);

            var isFdiCompliant = false;
            // A failed FDI lookup is logged but does not stop creation; the device is then treated
            // as not FDI compliant.
            var isFdiCompliantResult = _packageService.GetIsFdiCompliant(configurationSpecifier.View.SystemId);

            if (!isFdiCompliantResult.Status.IsSuccessful)
            {
                var logEntry = new LogEntry($"Unable to get the information on whether FDI package is used or not for device [{configurationSpecifier.View.SystemId}]", new List<string> { "General", "ConfigurationManager" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Status", isFdiCompliantResult.Status);

                _logger.Log(logEntry);
            }
            else
            {
                isFdiCompliant = isFdiCompliantResult.IsFdiCompliant;
            }

            var attributeResolverLocator = new AttributeResolverLocator(
                configRule.GetAttributeResolvers(
                    eddService,
                    _attributeValueErrorHandlerLocator,
                    _logger,
                    scaledWorkspaceDirector,
                    callContextManager,
                    defaultValueResolver,
                    floatScalingResolver,
                    axisMinMaxResolver,
                    isFdiCompliant),
                _attributeRetrievalTaskDistributer);

            // The change monitor must be initialized before the workspace factory receives it.
            var sharedChangeMonitor = _changeMonitorFactory.Create(
                configurationSpecifier.View,
                scaledWorkspaceDirector);

            sharedChangeMonitor.Initialize(dynamicVariableScheduler, eddService, configurationSpecifier.View);

            var workspaceStorageFactory = new WorkspaceStorageFactory();
            var configChangeCounterService = _changeCounterServiceFactory.CreateConfigChangeCounterService(configurationSpecifier.View, scaledWorkspaceDirector, eddService);
            var actionModifier = _actionModifierFactory.CreateActionModifier(_deviceInformationService, _packageService, configurationSpecifier.View.SystemId);

            var actionHandler = configRule.GetActionHandler(
                _circularDependencyChecker,
                eddService,
                configurationSpecifier.View,
                scaledWorkspaceDirector,
                dynamicVariableScheduler,
                defaultValueResolver,
                attributeResolverLocator,
                callContextManager,
                _referenceBuilderLocator,
                _logger,
                _notificationService,
                configurationSpecifier.UnsolicitedUICallback,
                configurationSpecifier.UnsolicitedUICallbackState,
                actionModifier,
                configChangeCounterService);

            var bitEnumValueModificationRule = _bitEnumValueModificationRuleLocator.GetBitEnumValueModificationRule(configurationSpecifier.View);
            var dataItemFactory = new DataItemFactory(_logger, _configurationSettings, bitEnumValueModificationRule, defaultValueResolver);

            var workspaceFactory = new WorkspaceFactory(
                _dataSourceProviders, 
                dataItemFactory,
                _logger,
                _configurationSettings,
                _notificationService,
                callContextManager, 
                _circularDependencyChecker,
                sharedChangeMonitor,
                defaultValueResolver,
                workspaceStorageFactory,
                actionHandler,
                bitEnumValueModificationRule,
                configActivityManager,
                _userContextFactory,
                _threadpool,
                _eventFacilitator,
                isFdiCompliant,
                configChangeCounterService);

            // The action handler is created before the workspace factory because the factory takes
            // it as an argument, so the back-reference is set here afterwards; the handler has no
            // workspace factory until this call.
            actionHandler.SetWorkspaceFactory(workspaceFactory);

            // A device without a DD path cannot start the engine, so this aborts creation with
            // UnrecoverableScenario.
            var getDdPathResult = _packageService.GetDdPath(configurationSpecifier.View.SystemId);

            if (!getDdPathResult.Status.IsSuccessful)
            {
                throw new ArgumentException("Unable to get DD path");
            }

            var engineConfigurationInformation = _packageService.GetEngineConfigurationInformation();

            var topLevelMenuBuilder = configRule.GetTopLevelMenuBuilder(eddService, _packageService, configurationSpecifier.View.SystemId, _logger);
            var iconBuilder = configRule.GetDeviceIconBuilder(eddService, blockHandleResolver);
            var referenceListBuilder = configRule.GetReferenceListBuilder(
                eddService,
                topLevelMenuBuilder,
                _eddWrapperItemTypeResolver,
                scaledWorkspaceDirector,
                _referenceBuilderLocator,
                _parameterTypeResolver,
                blockHandleResolver,
                iconBuilder,
                _logger);

            var relatedDependencyResolver = new RelationsDependencyResolver2(eddService, _logger);

            var resolverRegistry = new ResolverRegistry(
                new List<IActionSource>
                    {
                        new AttributeDependencyResolver(attributeResolverLocator, _logger, relatedDependencyResolver),
                        new ReferenceListDependencyResolver(referenceListBuilder, _logger, relatedDependencyResolver),
                        new ValueAttributeResolver(),
                        new RelationsDependencyResolver(attributeResolverLocator, _logger, relatedDependencyResolver, isFdiCompliant),
                        new UnscaledValueResolver(_logger, relatedDependencyResolver),
                        new RelationsDependencyResolver3(referenceListBuilder, _logger, relatedDependencyResolver),
                });

            var subscriptionStore = new SubscriptionIndex();

            var subscriptionManager = new SubscriptionManager(
                configurationSpecifier.View.SystemId,
                scaledWorkspaceDirector,
                subscriptionStore,
                dynamicVariableScheduler,
                resolverRegistry,
                callContextManager,
                eddService,
                _logger,
                _configurationSettings,
                _userContextFactory);

            // The director is created long before the subscription manager exists, because the
            // manager itself needs the director; the property closes that cycle and must be set
            // before any workspace is created below.
            scaledWorkspaceDirector.SubscriptionManager = subscriptionManager;

            var commitActions = configRule.GetCommitActions(
                scaledWorkspaceDirector,
                eddService,
                actionHandler,
                _logger,
                configurationSpecifier.UnsolicitedUICallback,
                configurationSpecifier.UnsolicitedUICallbackState);

            var deviceWorkspace =
                (IDeviceWorkspace)workspaceFactory.CreateWorkspace<IDeviceWorkspace>(
                    configurationSpecifier.View,
                    scaledWorkspaceDirector,
                    defaultValueResolver,
                    attributeResolverLocator,
                    eddService,
                    actionHandler,
                    _deviceInformationService,
                    commitActions,
                    syncService,
                    referenceListBuilder);

            // The device workspace is registered with the director before the local workspace is
            // created, because the local workspace is built from it.
            scaledWorkspaceDirector.AddWorkspaces(new Tuple<WorkspaceId, IWorkspace>(WorkspaceId.Device, deviceWorkspace));

            // The device file sync needs the workspace after it is created, so it is set here
            // rather than passed to its constructor.
            deviceFileSync.SetDeviceWorkspace(deviceWorkspace);

            var localWorkspace =
                (ICommitWorkspace)workspaceFactory.CreateWorkspace<ICommitWorkspace>(
                    deviceWorkspace,
                    configurationSpecifier.View,
                    defaultValueResolver,
                    attributeResolverLocator,
                    eddService);

            scaledWorkspaceDirector.AddWorkspaces(new Tuple<WorkspaceId, IWorkspace>(WorkspaceId.Edit, localWorkspace));

            // The scheduler is bound to the device workspace only once that workspace exists and
            // is registered.
            dynamicVariableScheduler.Create(deviceWorkspace, callContextManager, attributeResolverLocator, isFdiCompliant);

            var builtinFactory = new BuiltinFactory(
                callContextManager,
                _configurationSettings,
                scaledWorkspaceDirector,
                actionHandler,
                deviceWorkspace.DataSource,
                eddService,
                defaultValueRule,
                valueConverter,
                _logger,
                _attributeNameResolver,
                protocol);

            var commProtocol = configRule.GetProtocolForEddService();

            // The context entry pushed here is popped only after a successful engine create; if
            // Create throws, the entry stays on the caller's context and the outer catch does not
            // pop it.
            configurationSpecifier.Context.Push($"Edd:Create:{Guid.NewGuid()}");
            var createEddEngineLatency = new LatencyItem();
            createEddEngineLatency.Start();
            eddService.Create(
                                getDdPathResult.Path,
                                engineConfigurationInformation,
                                scaledWorkspaceDirector,
                                actionHandler,
                                deviceWorkspace.DataSource,
                                _logger,
                                builtinFactory,
                                commProtocol);

            createEddEngineLatency.Stop();
            DiagnosticCollector.StaticRecord(configurationSpecifier.View.SystemId.ToString(), 
                new CreateEddEngineEvent(configurationSpecifier, getDdPathResult.Path, engineConfigurationInformation, createEddEngineLatency));
            configurationSpecifier.Context.Pop();

            var blocks = new List<BlockInfo>(
                _blockManagement.GetBlocks(configurationSpecifier.View.SystemId));

            // This call context is used both for adding blocks and for refreshing the local
            // workspace, so it must outlive both calls and is destroyed only after them. If either
            // call throws, it is not destroyed here.
            var createEddEngineCallContext = callContextManager.CreateCallContext(
                deviceWorkspace,
                configurationSpecifier.Context,
                "ConfigFactory");

            // AddBlocks runs only when block management reports at least one block; an empty list
            // skips the call.
            if (blocks.Any())
            {
                eddService.AddBlocks(blocks, createEddEngineCallContext);
            }

            var bitActionManager = new BitActionManager(scaledWorkspaceDirector, actionHandler, eddService, _logger, configurationSpecifier.UnsolicitedUICallback, configurationSpecifier.UnsolicitedUICallbackState);

            listCountProvider.BuildReferenceList(referenceListBuilder, createEddEngineCallContext);

            callContextManager.DestroyCallContext(createEddEngineCallContext.CallHandle, "ConfigFactory");

            var ddTemplateApplier = new DdTemplateApplier(eddService, scaledWorkspaceDirector, attributeResolverLocator);

            var headerInformationProvider = new HeaderInformationProvider(eddService, _logger);

            var transferConfigOperatorFactory = CreateTransferConfigOperatorFactory(protocol, callContextManager, configChangeCounterService);

            configurationManager = new ConfigurationManager(
                configurationSpecifier.View.SystemId,
                referenceListBuilder,
                actionHandler,
                attributeResolverLocator,
                scaledWorkspaceDirector,
                bitActionManager,
                subscriptionManager,
                callContextManager,
                _logger,
                eddService,
                dynamicVariableScheduler,
                deviceFileSync,
                ddTemplateApplier,
                headerInformationProvider,
                _threadpool,
                transferConfigOperatorFactory,
                isFdiCompliant,
                protocol);

            configurationStatus = new ConfigurationStatus();
        }
        catch (StatusException statusException)
        {
            // A StatusException keeps its own status, so callers see the specific failure instead
            // of UnrecoverableScenario.
            configurationStatus = statusException.Status;

            var logEntry = new LogEntry("CreateConfiguration() ended unsuccessfully with StatusException.", new List<string> { "General", "ConfigurationManager" }, TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Exception", statusException);

            _logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("Unhandled exception occurred in CreateConfiguration().", new List<string> { "General", "ConfigurationManager" }, TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Exception", ex);

            _logger.Log(logEntry);

            configurationStatus = new ConfigurationStatus(ConfigurationStatusCode.UnrecoverableScenario);
        }
        finally
        {
            // The result is built in finally so every path returns one. On success the status is a
            // default ConfigurationStatus with a manager. On a StatusException the exception's
            // status comes with a null manager. On any other exception the code is
            // UnrecoverableScenario, also with a null manager.
            result = new CreateConfigurationResult(configurationStatus, configurationManager);
        }

        // Timing and the diagnostic event are recorded after the try, so they are recorded for
        // failed creations too. An exception thrown inside a catch block, such as from the logger,
        // would skip them.
        latencyItem.Stop();
        DiagnosticCollector.StaticRecord(configurationSpecifier.View.SystemId.ToString(), new CreateConfigEvent(configurationSpecifier, latencyItem));

        return result;
    }

    private ITransferConfigOperatorFactory CreateTransferConfigOperatorFactory(
        IProtocol protocol,
        ICallContextManager callContextManager,
        IConfigChangeCounterService configChangeCounterService)
    {
        var configurationProtocolLocator = new ProtocolRuleRegistry();

        configurationProtocolLocator.AddProtocolRule(new HartProtocolRule());
        configurationProtocolLocator.AddProtocolRule(new GpeRule());
        configurationProtocolLocator.AddProtocolRule(new FieldbusProtocolRule());

        IProtocolRule rule;

        try
        {
            // This registry is separate from the injected protocol rule locator used for the
            // configuration rule. Only HART, GPE and FF rules are registered, so any other
            // protocol reaches the catch and gets a no-op transfer factory.
            rule = configurationProtocolLocator.LocateRule(protocol);
        }
        catch (Exception ex)
        {
            var statusException = ex as StatusException;

            Status resultStatus = null;
            ConfigurationStatusCode resultCode;

            if (statusException == null)
            {
                resultStatus = null;
            }
            else
            {
                resultStatus = statusException.Status;
            }

            // Only a StatusException whose status is a ConfigurationStatus carries a code to
            // inspect; every other exception is logged with its details and degrades to the no-op
            // factory instead of failing the whole configuration.
            var statusData = resultStatus as ConfigurationStatus;

            if (statusData == null)
            {
                var logEntry = new LogEntry(string.Format("An exception occurred while retrieving the Rule for the Protocol: {0}.", protocol), new List<string> { "General", "Configuration" }, TraceEventType.Error);

                logEntry.ExtendedProperties.Add("Exception", ex);

                _logger.Log(logEntry);
                return new NoOpTransferConfigOperatorFactory();
            }

            // StatusData is cast straight to ConfigurationStatusCode, so a ConfigurationStatus
            // must always carry that enum here.
            resultCode = (ConfigurationStatusCode)resultStatus.StatusData;

            // ItemCompatabilityNotSupported is the one code treated as expected and logged at
            // Information; any other code is logged as an error. Every branch returns the no-op
            // factory, so only the log severity differs.
            if (resultCode != ConfigurationStatusCode.ItemCompatabilityNotSupported)
            {
                var logEntry = new LogEntry(string.Format(
                    "ProtocolRuleLocation.LocateRule() returned: {0} for Protocol: {1}.",
                    resultCode,
                    protocol), new List<string> { "General", "Configuration" }, TraceEventType.Error);

                _logger.Log(logEntry);

                return new NoOpTransferConfigOperatorFactory();
            }

            var informationLogEntry = new LogEntry(string.Format(
                "ProtocolRuleLocation.LocateRule() returned: {0} for Protocol: {1}.",
                resultCode,
                protocol), new List<string> { "General", "Configuration" }, TraceEventType.Information);

            _logger.Log(informationLogEntry);

            return new NoOpTransferConfigOperatorFactory();
        }

        var transferConfigOperatorFactory = new TransferConfigOperatorFactory(
            _logger,
            _deviceInformationService,
            _packageService,
            _notificationService,
            _syncServiceFactory,
            _configurationSettings,
            _blockManagement,
            _dataSourceProviders,
            _externalDefaultValueResolver,
            _defaultValueRuleLocator,
            rule,
            _userContextFactory,
            _threadpool,
            _actionModifierFactory,
            _eventFacilitator,
            _attributeValueResolverLocator,
            _featureValueResolverLocator,
            _attributeValueErrorHandlerLocator,
            _referenceBuilderLocator,
            callContextManager,
            configChangeCounterService);

        return transferConfigOperatorFactory;
    }
}

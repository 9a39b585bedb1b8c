/*
 * Builds an operator for one configuration transfer (download or upload) between a source and a
 * destination view by wiring up a fresh graph of services on each call. The constructor keeps the
 * injected services and builds helper objects that every Create call shares. Create looks up the
 * device protocol, builds an EddService and the resolvers, action handler, workspace factory and
 * workspace around it, and then loads the device description into the EddService. It then adds the
 * device's blocks and builds the reference list under a temporary call context. The order of steps
 * matters: the action handler and workspace factory refer to each other, and the EddService is
 * loaded only once the workspace and its data sources exist.
 */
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
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.BitEnumValueModificationRule;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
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
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    /// <summary>
    /// One instance can serve many Create calls: every per-transfer object is a local in Create,
    /// and only the readonly fields set in the constructor are shared between the operators it
    /// returns.
    /// </summary>
    public class TransferConfigOperatorFactory : ITransferConfigOperatorFactory
    {
        /// <summary>
        /// Fields come in two groups: services passed to the constructor, and helpers the
        /// constructor builds with new; both groups are reused by every workspace graph Create
        /// builds.
        /// </summary>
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
        private readonly IWrapperFactory _wrapperFactory;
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
        private readonly IUserContextFactory _userContextFactory;
        private readonly IPrivateThreadPool2 _threadpool;
        private readonly IBitEnumValueModificationRuleLocator _bitEnumValueModificationRuleLocator;
        private readonly IProtocolRule _protocolRule;
        private readonly IDdHeaderResolver _ddHeaderResolver;
        private readonly IActionModifierFactory _actionModifierFactory;
        private readonly IEventFacilitator _eventFacilitator;
        private readonly ICallContextManager _callContextManager;
        private readonly IConfigChangeCounterService _configChangeCounterService;

        /// <summary>
        /// Only assigns fields and builds helper objects; none of the injected services is called
        /// here, so construction does no device or package lookup.
        /// </summary>
        public TransferConfigOperatorFactory
        (
            ILogger logger,
            IDeviceInformationService deviceInformationService,
            IPackageService packageService,
            INotificationService notificationService,
            ISyncServiceFactory syncServiceFactory,
            IConfigurationSettings configurationSettings,
            IBlockManagement blockManagement,
            IEnumerable<IDataSourceProvider> dataSourceProviders,
            IExternalDefaultValueResolver externalDefaultValueResolver,
            IDefaultValueRuleLocator defaultValueRuleLocator,
            IProtocolRule protocolRule,
            IUserContextFactory userContextFactory,
            IPrivateThreadPool2 threadpool,
            IActionModifierFactory actionModifierFactory,
            IEventFacilitator eventFacilitator,
            IAttributeValueResolverLocator attributeValueResolverLocator,
            IFeatureValueResolverLocator featureValueResolverLocator,
            IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator,
            IReferenceBuilderLocator referenceBuilderLocator,
            ICallContextManager callContextManager,
            IConfigChangeCounterService configChangeCounterService
        )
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
            _defaultValueRuleLocator = defaultValueRuleLocator;
            // Built here rather than injected; Create asks it for a rule per source view, and that
            // one rule goes to both the data item factory and the workspace factory.
            _bitEnumValueModificationRuleLocator = new BitEnumRuleCollection();
            _protocolRule = protocolRule;
            _userContextFactory = userContextFactory;
            _threadpool = threadpool;
            _actionModifierFactory = actionModifierFactory;
            _requestDefinitionEnumerableResolver = new RequestDefinitionEnumerableResolver();
            _parameterTypeResolver = new ParameterTypeResolver();
            // Must follow the two assignments above, since this resolver takes the parameter type
            // resolver and request definition resolver; reordering would pass it null fields.
            _commandDataItemResolver = new CommandDataItemResolver(_parameterTypeResolver, _requestDefinitionEnumerableResolver);
            _commandTransactionFactory = new CommandTransactionFactory();
            _eddServiceWrapperReferenceFactory = new EddServiceWrapperReferenceFactory();
            _eddServiceWrapperBlockReferenceFactory = new EddServiceWrapperBlockReferenceFactory();
            _eddServiceWrapperBlockReferenceListFactory = new EddServiceWrapperBlockReferenceListFactory();
            _attributeValueResolverLocator = attributeValueResolverLocator;
            _featureValueResolverLocator = featureValueResolverLocator;
            _featureTypeResolver = new FeatureTypeResolver();
            _wrapperFactory = new WrapperFactory();
            _wrapperInfoResolver = new WrapperInfoResolver();
            _attributeNameResolver = new AttributeNameResolver(_logger);
            _eddWrapperItemTypeResolver = new EddWrapperItemTypeResolver();
            // Depends on the item type resolver and attribute name resolver built just before it,
            // so these three lines keep their order.
            _itemSpecResolver = new ItemSpecResolver(_eddWrapperItemTypeResolver, _attributeNameResolver);
            _attributeValueErrorHandlerLocator = attributeValueErrorHandlerLocator;
            _arithmeticOperatorFactory = new ArithmeticOperatorFactory();
            _attributeRetrievalTaskDistributer = new AttributeRetrievalTaskDistributer(_logger);
            _ddHeaderResolver = new DdHeaderResolver();
            _referenceBuilderLocator = referenceBuilderLocator;
            // A single checker instance is handed to the action handler and to the workspace
            // factory of each Create call.
            _circularDependencyChecker = new CircularDependencyChecker2(_logger);
            _eventFacilitator = eventFacilitator;
            _callContextManager = callContextManager;
            _configChangeCounterService = configChangeCounterService;
        }

        /// <summary>
        /// workspaceId picks the workspace type: Download and Upload are supported, and any other
        /// value is logged and rejected with an exception. An ArgumentException is thrown when the
        /// protocol or DD path lookup for source.SystemId fails. A plain Exception is thrown when
        /// no workspace or no online data source results. context is the caller's call context and
        /// becomes the parent of a temporary one used for the block load and the reference list
        /// build.
        /// </summary>
        public ITransferConfigOperator Create(WorkspaceId workspaceId, IView source, IView destination, CallContext context)
        {
            // Picked from the source view before the protocol check; the same rule goes to the
            // EddService and later to the BuiltinFactory.
            IDefaultValueRule defaultValueRuleToUse = _defaultValueRuleLocator.GetDefaultValueRule(source);
            // One resolver per call, shared by the EddService, the device icon builder and the
            // reference list builder so they agree on block handles.
            IBlockHandleResolver blockHandleResolver = new BlockHandleResolver();

            // Declared without values: each is assigned only in the success branch, and the code
            // after the if/else can read them because the else branch always throws.
            IEddService eddService;
            IProtocol protocol;
            ITransferConfigWorkspaceDirector workspaceDirector;
            ITransferConfigWorkspace transferConfigWorkspace;
            ISyncService syncService;
            ITransferConfigWorkspaceFactory workspaceFactory;
            IReferenceListProvider referenceListFinalizer;
            IConfigActivityManager configActivityManager;
            IDynamicVariableScheduler dynamicVariableScheduler;
            ICommitActions commitActions;
            IBitEnumValueModificationRule bitEnumValueModificationRule;
            DataItemFactory dataItemFactory;
            IActionConfigureCallback actionConfigureCallback;
            List<BlockInfo> blockInfos;
            CallHandleContext callHandleContext;
            IWorkspaceStorageFactory workspaceStorageFactory;
            IActionModifier actionModifier;
            IActionHandler newActionHandler;
            IReferenceListBuilder referenceListBuilder;
            ITopLevelMenuBuilder topLevelMenuBuilder;
            IDeviceIconBuilder deviceIconBuilder;
            IAttributeResolverLocator attributeResolverLocator;

            // The protocol is looked up by the source system id; a failed status skips all
            // construction and ends in the "invalid protocol" ArgumentException.
            var protocolResult = _deviceInformationService.GetProtocol(source.SystemId);
            if (protocolResult.Status.IsSuccessful)
            {
                protocol = protocolResult.Protocol;

                // Bound to this protocol and shared by the host default value resolver and the
                // BuiltinFactory, so both convert parameter values the same way.
                var parameterObjectValueConverter = new ParameterObjectValueConverter(protocol, _logger);

                // Constructed here but loaded only later by eddService.Create, which needs the
                // workspace data source; the resolvers built below receive this instance before it
                // is loaded.
                eddService = new EddService(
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
                    defaultValueRuleToUse,
                    _eddServiceWrapperBlockReferenceFactory,
                    _eddServiceWrapperBlockReferenceListFactory,
                    blockHandleResolver,
                    parameterObjectValueConverter,
                    _ddHeaderResolver,
                    _callContextManager
                );

                var hostDefaultValueResolver = new DefaultValueResolver(parameterObjectValueConverter, eddService, _logger);

                // The scaling resolver wraps a scaling factor resolver, and both read attribute
                // data through the same eddService.
                var scalingValueResolver = new ScalingValueResolver2(
                    new ScalingFactorResolver(
                        eddService,
                        _attributeValueErrorHandlerLocator,
                        _logger
                    ),
                    eddService,
                    _logger
                );

                configActivityManager = new ConfigActivityManager();


                // The director is built on the source view; the workspace is registered with it
                // only after the switch below creates it.
                workspaceDirector = new WorkspaceDirector(source, _callContextManager, configActivityManager, _logger);

                dynamicVariableScheduler = new DynamicVariableNopScheduler();

                // One sync service per source view; it backs the DD-file default value provider
                // and is also handed to the new workspace.
                syncService = _syncServiceFactory.CreateSyncService(source);

                var fileDefaultValueResolver = new DeviceValueProvider(new TransferConfigDdFile(syncService, _logger));

                // This ListCountProvider has two roles: it is a default value source inside
                // DefaultValueResolver2, and it is the finalizer that builds the reference list at
                // the end of Create.
                referenceListFinalizer = new ListCountProvider(eddService, _userContextFactory);

                var fallbackDefaultValueResolver = new DefaultValueResolver3(eddService, _arithmeticOperatorFactory, protocol, _logger);

                // Combines the host, fallback, DD-file, external and list-count sources for this
                // system id into one resolver. That one instance is passed to the attribute
                // resolvers, action handler, data item factory, workspace factory and workspace.
                IDefaultValueResolver defaultValueResolver = new DefaultValueResolver2(
                    source.SystemId,
                    hostDefaultValueResolver,
                    fallbackDefaultValueResolver,
                    fileDefaultValueResolver,
                    _externalDefaultValueResolver,
                    referenceListFinalizer,
                    eddService
                );

                // Unlike the scaling resolver, this one also gets the workspace director.
                var axisMinMaxResolver = new AxisMinMaxResolver(
                    eddService,
                    _attributeValueErrorHandlerLocator,
                    _logger,
                    workspaceDirector
                );

                // Only the IsFdiCompliant flag of this result is read; it steers which attribute
                // resolvers the protocol rule returns.
                var isDdFdiCompliantResult = _packageService.GetIsFdiCompliant(source.SystemId);

                var attributeResolvers = _protocolRule.GetAttributeResolvers(
                    eddService,
                    _attributeValueErrorHandlerLocator,
                    _logger,
                    workspaceDirector,
                    _callContextManager,
                    defaultValueResolver,
                    scalingValueResolver,
                    axisMinMaxResolver,
                    isDdFdiCompliantResult.IsFdiCompliant
                );

                // The protocol's resolvers are wrapped in a locator that uses the shared task
                // distributer to spread attribute retrieval work.
                attributeResolverLocator = new AttributeResolverLocator(attributeResolvers, _attributeRetrievalTaskDistributer);


                workspaceStorageFactory = new WorkspaceStorageFactory();


                // The same callback object goes to both the action handler and the commit actions.
                actionConfigureCallback = new UnsolicitedUiRequestHandler(_logger);
                // A null help handler is passed to both GetActionHandler and GetCommitActions.
                object helpHandler = null;


                // The modifier is created per source system id from the device and package
                // services.
                actionModifier = _actionModifierFactory.CreateActionModifier(_deviceInformationService, _packageService, source.SystemId);

                // The handler has to exist before the workspace factory, whose constructor takes
                // it; the factory is handed back to it through SetWorkspaceFactory afterwards.
                newActionHandler = _protocolRule.GetActionHandler(
                        _circularDependencyChecker,
                        eddService,
                        source,
                        workspaceDirector,
                        dynamicVariableScheduler,
                        defaultValueResolver,
                        attributeResolverLocator,
                        _callContextManager,
                        _referenceBuilderLocator,
                        _logger,
                        _notificationService,
                        actionConfigureCallback,
                        helpHandler,
                        actionModifier,
                        _configChangeCounterService
                    );

                // Chosen per source view; the same rule goes to the data item factory here and to
                // the workspace factory below.
                bitEnumValueModificationRule = _bitEnumValueModificationRuleLocator.GetBitEnumValueModificationRule(source);
                dataItemFactory = new DataItemFactory(
                    _logger,
                    _configurationSettings,
                    bitEnumValueModificationRule,
                    defaultValueResolver
                );


                workspaceFactory = new TransferConfigWorkspaceFactory(
                        _dataSourceProviders,
                        dataItemFactory,
                        _logger,
                        _configurationSettings,
                        _callContextManager,
                        _circularDependencyChecker,
                        defaultValueResolver,
                        workspaceStorageFactory,
                        newActionHandler,
                        bitEnumValueModificationRule,
                        _userContextFactory,
                        _threadpool,
                        _configChangeCounterService
                    );

                // This closes the circular reference between handler and factory. It runs before
                // any workspace is created, so the handler holds its factory by the time
                // CreateWorkspace is called.
                newActionHandler.SetWorkspaceFactory(workspaceFactory);

                // The DD path is needed only by eddService.Create further down, but a failed
                // lookup throws here, before any workspace is created or registered.
                var dDPathResult = _packageService.GetDdPath(source.SystemId);
                if (!dDPathResult.Status.IsSuccessful)
                {
                    throw new ArgumentException("Unable to get DD path");
                }

                var engConfigInfo = _packageService.GetEngineConfigurationInformation();

                // The top-level menu builder and the device icon builder are both inputs to the
                // reference list builder built next.
                topLevelMenuBuilder = _protocolRule.GetTopLevelMenuBuilder(eddService, _packageService, source.SystemId, _logger);
                deviceIconBuilder = _protocolRule.GetDeviceIconBuilder(eddService, blockHandleResolver);

                referenceListBuilder = _protocolRule.GetReferenceListBuilder(eddService, topLevelMenuBuilder, _eddWrapperItemTypeResolver, workspaceDirector, _referenceBuilderLocator, _parameterTypeResolver, blockHandleResolver, deviceIconBuilder, _logger);

                commitActions = _protocolRule.GetCommitActions(workspaceDirector, eddService, newActionHandler, _logger, actionConfigureCallback, helpHandler);

                // Both cases pass identical arguments and differ only in the requested workspace
                // interface. The direct cast throws InvalidCastException if the result does not
                // implement ITransferConfigWorkspace, but it lets a null result through.
                switch (workspaceId)
                {
                    case WorkspaceId.Download:

                        transferConfigWorkspace = (ITransferConfigWorkspace)workspaceFactory.CreateWorkspace<IDownloadWorkspace>(
                            source,
                            destination,
                            workspaceDirector,
                            defaultValueResolver,
                            attributeResolverLocator,
                            eddService,
                            newActionHandler,
                            _deviceInformationService,
                            commitActions,
                            syncService,
                            referenceListBuilder
                        );
                        break;

                    case WorkspaceId.Upload:
                        transferConfigWorkspace = (ITransferConfigWorkspace)workspaceFactory.CreateWorkspace<IUploadWorkspace>(
                            source,
                            destination,
                            workspaceDirector,
                            defaultValueResolver,
                            attributeResolverLocator,
                            eddService,
                            newActionHandler,
                            _deviceInformationService,
                            commitActions,
                            syncService,
                            referenceListBuilder
                        );

                        break;

                    default:
                        {
                            // Any WorkspaceId other than Download or Upload is logged as an error
                            // and rejected.
                            var log = new Velledex.CCS.Common.Logging.Interfaces.LogEntry(
                                $"Transfer from {source.GetType()} to {destination.GetType()} is not supported!",
                                System.Diagnostics.TraceEventType.Error
                                );
                            _logger.Log(log);
                            throw new Exception("This mode of transfer is not Supported!");
                        }
                }

                // A factory that returns null passes the cast above, so it is caught here and
                // reported before the workspace is registered with the director.
                if (transferConfigWorkspace == null)
                {
                    var log = new Velledex.CCS.Common.Logging.Interfaces.LogEntry(
                        $"Transfer from {source.GetType()} to {destination.GetType()} is not supported!",
                        System.Diagnostics.TraceEventType.Error
                        );
                    _logger.Log(log);
                    throw new Exception("Failed to create a workspace!");
                }

                // The workspace is registered under the same id that selected its type, so the
                // director can find it by WorkspaceId.
                workspaceDirector.AddWorkspaces(new Tuple<WorkspaceId, IWorkspace>(workspaceId, transferConfigWorkspace));

                // An online data source is required because the BuiltinFactory below is built on
                // it together with the workspace's regular data source.
                if (transferConfigWorkspace.OnlineDataSource == null)
                {
                    var log = new Velledex.CCS.Common.Logging.Interfaces.LogEntry(
                        $"No IOnlineDataSource found for Transfer from {source.GetType()} to {destination.GetType()}!",
                        System.Diagnostics.TraceEventType.Error
                        );
                    _logger.Log(log);
                    throw new Exception("No IOnlineDataSource found!");
                }

                // The BuiltinFactory gets both data sources of the new workspace plus the same
                // protocol, converter and default value rule the EddService was built with.
                var builtinFactory = new BuiltinFactory(
                    _callContextManager,
                    _configurationSettings,
                    workspaceDirector,
                    newActionHandler,
                    transferConfigWorkspace.DataSource,
                    transferConfigWorkspace.OnlineDataSource,
                    eddService,
                    defaultValueRuleToUse,
                    parameterObjectValueConverter,
                    _logger,
                    _attributeNameResolver,
                    protocol
                );

                // Taken from the protocol rule, not from the device information lookup at the
                // start of the branch.
                var protocolForEddService = _protocolRule.GetProtocolForEddService();

                // Loads the DD into the EddService. This has to come after workspace creation
                // because it needs the workspace's DataSource and the BuiltinFactory built on it.
                eddService.Create(
                    dDPathResult.Path,
                    engConfigInfo,
                    workspaceDirector,
                    newActionHandler,
                    transferConfigWorkspace.DataSource,
                    _logger,
                    builtinFactory,
                    protocolForEddService
                );

                // Copying into a list enumerates GetBlocks once, so the Any check and AddBlocks
                // see the same blocks.
                blockInfos = new List<BlockInfo>(_blockManagement.GetBlocks(source.SystemId));

                // A temporary call context tagged "ConfigFactory" is created as a child of the
                // caller's context and is used for the block load and the reference list build.
                callHandleContext = _callContextManager.CreateCallContext(transferConfigWorkspace, context, "ConfigFactory");

                // With no blocks for this system, AddBlocks is skipped and only the reference list
                // is built.
                if (blockInfos.Any())
                {
                    eddService.AddBlocks(blockInfos, callHandleContext);
                }
            }
            else
            {
                throw new ArgumentException("invalid protocol");
            }
            // Runs after the DD is loaded and the blocks are added, so the list reflects the
            // device's blocks; it uses the temporary context created above.
            referenceListFinalizer.BuildReferenceList(referenceListBuilder, callHandleContext);

            // The handle and the "ConfigFactory" tag match those used when the context was
            // created.
            _callContextManager.DestroyCallContext(callHandleContext.CallHandle, "ConfigFactory");

            // The operator works on the destination data source of the new workspace. It keeps the
            // director, handler, builder, locator and the now-loaded EddService for the transfer
            // itself.
            return new TransferConfigOperator(
                workspaceDirector,
                transferConfigWorkspace.DestinationDatasource,
                newActionHandler,
                referenceListBuilder,
                attributeResolverLocator,
                eddService,
                _eventFacilitator,
                _logger,
                _notificationService,
                _configChangeCounterService,
                destination
            );
        }
    }
}

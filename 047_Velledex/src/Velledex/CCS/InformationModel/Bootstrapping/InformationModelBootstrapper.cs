namespace Velledex.CCS.InformationModel.Bootstrapping
{
    using System;
    using System.Collections.Generic;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data.Serialization.Interfaces;
    using Velledex.CCS.Common.DotNet.Interfaces;
    using Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces;
    using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
    using Velledex.CCS.Common.ExternalServices.DeviceMenuServices.Interfaces;
    using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
    using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
    using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
    using Velledex.CCS.Common.ExternalServices.TemplateServices.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status.Serializer;
    using Velledex.CCS.Communication.Interfaces;
    using Velledex.CCS.Communication.LockingManager.Interfaces;
    using Velledex.CCS.Configuration.Interfaces;
    using Velledex.CCS.Fdi.Core;
    using Velledex.CCS.InformationModel.Aliasing;
    using Velledex.CCS.InformationModel.Fdi.Attributes;
    using Velledex.CCS.InformationModel.Fdi.Interfaces;
    using Velledex.CCS.InformationModel.Fdi.Nodes;
    using Velledex.CCS.InformationModel.Fdi.References;
    using Velledex.CCS.InformationModel.Fdi.Uid;
    using Velledex.CCS.InformationModel.Framework.Common;
    using Velledex.CCS.InformationModel.Framework.Core;
    using Velledex.CCS.InformationModel.Framework.Core.Subscription;
    using Velledex.CCS.InformationModel.Implementation.Actions;
    using Velledex.CCS.InformationModel.Interfaces;
    using ISubscriptionManager = Velledex.CCS.InformationModel.Framework.Core.Subscription.ISubscriptionManager;

    /// <summary>
    /// Controls the wiring of the Information Model
    /// </summary>
    public class InformationModelBootstrapper
    {
        private IUnsolicitedUiDeviceActionManager unsolicitedDeviceActionStore;
        private IAddressSpace addressSpaceStore;
        private INodeRegistry nodeRegistryStore;
        private INodeFactory nodeFactoryStore;
        private IParameterBrowsePathBuilder browsePathBuilderStore;
        private IReferenceProviderFactory referenceProviderFactoryStore;
        private ISubscriptionActivityManager subscriptionActivityStore;
        private IActivityManager activityManagerStore;
        private IAdministrationActivityManager administrationActivityStore;
        private IUnsolicitedUiActionManager unsolicitedUiActionStore;
        private IAddressSpaceRegistration addressSpaceRegistrationStore;
        private ISubscriptionManager subscriptionManagerStore;
        private IAttributeProviderFactory attributeProviderFactoryStore;

        /// <summary>
        /// Creates the specified Information Model
        /// </summary>
        /// <param name="logger">A logger.</param>
        /// <param name="configurationSettings">The configuration settings required for device handle management.</param>
        /// <param name="dataSerializationService">The data serialization service.</param>
        /// <param name="subUidRules">The sub uid services.</param>
        /// <param name="statusSerializer">Object that implements IStatusSerializer.</param>
        /// <param name="validityRule">The validityRule object to pass into the aliasing system.</param>
        /// <param name="deviceCollectionService">The device collection service.</param>
        /// <param name="templateCollectionService">The template collection service.</param>
        /// <param name="configurationFactory">The configuration factory.</param>
        /// <param name="menuMappingStrategies">The menu mapping strategies.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="dotNetWrapper">The dot net wrapper.</param>
        /// <param name="blockManagement">The block management service.</param>
        /// <param name="communicationLockingManager">The communication locking manager service.</param>
        /// <param name="communicationManager">The communication manager.</param>
        /// <param name="deviceInformationService">The device information service.</param>
        /// <param name="resourceFileService">The resource file service.</param>
        /// <param name="bulkEditDataSourceAccess">The bulk edit data source access.</param>
        /// <param name="actionRequestCallbackfactory">The action request callback factory.</param>
        /// <param name="packageService">The package service.</param>
        /// <param name="userContextFactory">The user context factory.</param>
        /// <param name="settings">The information model settings.</param>
        public void CreateWithoutContainer(
            ILogger logger,
            IConfigurationSettings configurationSettings,
            IDataSerializationService dataSerializationService,
            ISubUidRules subUidRules,
            IStatusSerializer statusSerializer,
            IValidityRule validityRule,
            IDeviceCollectionService deviceCollectionService,
            ITemplateCollectionService templateCollectionService,
            IConfigurationFactory configurationFactory,
            IEnumerable<IMenuMappingStrategy> menuMappingStrategies,
            INotificationService notificationService,
            IDotNetWrapper dotNetWrapper,
            IBlockManagement blockManagement,
            ICommunicationLockingManager communicationLockingManager,
            ICommunicationManager communicationManager,
            IDeviceInformationService deviceInformationService,
            IResourceFileService resourceFileService,
            IBulkEditDataSourceAccess bulkEditDataSourceAccess,
            IActionRequestCallbackFactory actionRequestCallbackfactory,
            IPackageService packageService,
            IUserContextFactory userContextFactory,
            IInformationModelSettings settings
            )
        {
            // The caller's statusSerializer is wrapped once. The resulting adapter is shared by
            // the wrapper and by many later components, so all status serialization goes through
            // this one instance.
            IStatusSerializerAdapter statusSerializerAdapter = new StatusSerializerAdapter(statusSerializer);
            IStatusSerializerAdapterWrapper statusSerializerWrapper = new StatusSerializerWrapper(statusSerializerAdapter);
            IDataSerializationAdapter dataSerializationAdapter = new DataSerializationBinding();
            DeviceActivityState deviceActivityState = new ReferenceProviderTypeRegistry();
            IReferenceStore activityContext = new SubscriptionRegistry();
            IRootNodeIdProvider nodeFactoryStorage = new NodeIdGenerator();
            // A single nodeRegistry is created here and shared by nodeStore,
            // unsolicitedActionHandler, notificationHub, nodeBuilder and addressSpace, and it is
            // published as NodeRegistry.
            INodeRegistry nodeRegistry = new NodeRegistry(logger);
            INodeStore nodeStore = new NodeStoreImpl(nodeRegistry);
            IDeviceCommunicator deviceCommunicator = new DeviceMenuProvider(logger);
            // The pool is created with the value 100 and with settings.UsePrivateThreadPool.
            // settings is dereferenced here, so a null settings argument throws before any wiring
            // happens. The one pool is shared by unsolicitedActionHandler, notificationHub and
            // addressSpaceMonitor.
            InformationModelThreadPool threadPool = new InformationModelThreadPool(logger, 100, settings.UsePrivateThreadPool);
            ITypeLookup activityRoot = new TypeRelationCache();
            ISubscriptionManager2 deviceSubscriptionHandler = new SubscriptionRegistry();
            // These four providers are used only by parameterBrowsePathBuilder. Only
            // DotNetReferenceProvider needs dotNetWrapper.
            var menuMappingProviders = new List<IReferenceNodeTypes>()
            {
                new ArrayReferenceProvider(),
                new CollectionReferenceProvider(),
                new ReferenceArrayReferenceProvider(),
                new DotNetReferenceProvider(dotNetWrapper)
            };

            // This list maps each DD item type to the uid generator type used for it. Variable and
            // Bit both map to ParameterUidGenerator. A DD item type without an entry here gets no
            // binding from this list.
            var providerTypeRegistrations = new List<IProviderTypeRegistration>()
            {
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Menu), typeof(MenuUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.RowBreak), typeof(RowBreakUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.ColumnBreak), typeof(ColumnBreakUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Collection), typeof(CollectionUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Record), typeof(RecordUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.ValueArray), typeof(ValueArrayUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.List), typeof(ListUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Variable), typeof(ParameterUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Bit), typeof(ParameterUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.ConstantItem), typeof(ConstantItemUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Chart), typeof(ChartUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Source), typeof(SourceUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Grid), typeof(GridUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Vector), typeof(VectorUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.WriteAsOne), typeof(WriteAsOneUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Image), typeof(ImageUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.EditDisplay), typeof(EditDisplayUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Graph), typeof(GraphUidGenerator)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Action), typeof(ActionUidGeneratorBinding)),
                new ProviderTypeBinding(typeof(Configuration.Interfaces.Items.DDItem.Plugin), typeof(PluginUidGeneratorBinding))
            };

            // The resolvers that read serialized values (menu style, display format, source and
            // variable units, variable value) take dataSerializationService. The others need no
            // arguments. The list goes only to aliasResolver.
            var referenceProviderRegistrations = new List<IReferenceProviderRegistration>()
            {
                new ActionMenuStyleResolver(),
                new ColumnBreakMenuStyleResolver(),
                new ChartMenuStyleResolver(),
                new CollectionMenuStyleResolver(),
                new EditDisplayMenuStyleResolver(),
                new GraphMenuStyleResolver(),
                new GridMenuStyleResolver(),
                new ImageMenuStyleResolver(),
                new MenuMenuStyleResolver(),
                new PluginMenuStyleResolver(),
                new MenuStyleAttributeResolver(dataSerializationService),
                new DisplayFormatAttributeResolver(dataSerializationService),
                new ConstantItemEnumerationsResolver(),
                new ConstantItemValueResolver(),
                new RecordMenuStyleResolver(),
                new SourceUnitIdsResolver(dataSerializationService),
                new ValueArrayMenuStyleResolver(),
                new VariableEnumerationsResolver(),
                new VariableMenuStyleResolver(),
                new VariableValueResolver(dataSerializationService),
                new VariableUnitIdsResolver(dataSerializationService),
                new VectorMenuStyleResolver(),
                new ListMenuStyleResolver()
            };

            // The workspace node providers are used only by menuEntryProvider. Six of them
            // translate menus into dialog, window, group, table, page and parameter-overview
            // nodes.
            var workspaceNodeProviders = new List<IWorkspaceNodeProvider>()
            {
                new MenuToDialogTranslator(),
                new MenuToWindowTranslator(),
                new MenuToGroupTranslator(),
                new MenuToTableTranslator(),
                new MenuToPageTranslator(),
                new MenuToParameterOverviewTranslator(),
                new VariableToEditDisplayTranslator(),
                new ChartTranslator(),
                new GraphTranslator(),
                new GridTranslator(),
                new ImageTranslator(),
                new PluginTranslator(),
                new ActionTranslator()
            };

            // These attribute bindings go only to resourceAccessor and are kept in the order
            // label, help, handling, class, validity, style, unit, visibility.
            var menuMappingStrategyBindings = new List<IMenuMappingStrategyBinding>()
            {
                new LabelAttributeBinding(),
                new HelpAttributeBinding(),
                new HandlingAttributeBinding(),
                new ClassAttributeBinding(),
                new ValidityAttributeBinding(),
                new StyleAttributeBinding(),
                new UnitAttributeBinding(),
                new VisibilityAttributeBinding()
            };

            // The list is filled one menu style at a time: Menu, Window, Dialog, Group, Page,
            // Table. Each style is paired with its uid generator type, giving six entries for
            // registrationTracker.
            var nodeAttributeBindings = new List<INodeAttributeBinding>();

            // menuStyleBinding is reused. Each assignment creates a new object before Add, so the
            // list holds six separate bindings, not one binding six times.
            var menuStyleBinding = new ImsMenuStyleBinding(ImsMenuStyle.Menu, typeof(MenuUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new ImsMenuStyleBinding(ImsMenuStyle.Window, typeof(WindowUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new ImsMenuStyleBinding(ImsMenuStyle.Dialog, typeof(DialogUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new ImsMenuStyleBinding(ImsMenuStyle.Group, typeof(GroupUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new ImsMenuStyleBinding(ImsMenuStyle.Page, typeof(PageUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new ImsMenuStyleBinding(ImsMenuStyle.Table, typeof(TableUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);

            // parameterBrowsePathBuilder uses the four menuMappingProviders and is shared by
            // contentNotifier, referenceProviderFactory, notificationHub, actionRequestHub and
            // informationModelFactory.
            IParameterBrowsePathBuilder parameterBrowsePathBuilder = new ParameterBrowsePathBuilder(menuMappingProviders, logger);
            IMenuNodeSource menuNodeSource = new ResourceProviderBinding(activityContext);
            IMenuEntryProvider menuEntryProvider = new WorkspaceReferenceRouter(workspaceNodeProviders);
            IMenuPresenter menuPresenter = new MenuStateProvider(logger);
            IResourceAccessor resourceAccessor = new NodeAttributeRouter(menuMappingStrategyBindings);
            IAliasResolver aliasResolver = new ReferenceRouter(referenceProviderRegistrations);
            ILoggingFactory deviceInfoProvider = new LoggingFactory(logger);
            // menuMappingStrategies comes from the caller and is passed through unchanged. The
            // bindings built locally in menuMappingStrategyBindings go to resourceAccessor
            // instead.
            IMenuMappingResolver menuMappingResolver = new MenuMappingResolver(menuMappingStrategies);
            // contentNotifier receives parameterBrowsePathBuilder and deviceInfoProvider, the same
            // instances used by subscriptionDispatcher and published as
            // ParameterBrowsePathBuilder.
            NodeFactory contentNotifier = new NodeFactory(logger, notificationService, parameterBrowsePathBuilder, deviceInfoProvider, deviceInformationService);
            IResponseCallbackFactory nodeBuilderHelper = new ResponseCallbackFactory(logger);
            // unsolicitedActionHandler receives the shared threadPool and nodeRegistry. It is also
            // given to referenceProviderFactory and actionRequestHub, and published twice as a
            // manager.
            UnsolicitedUiActionManager unsolicitedActionHandler = new UnsolicitedUiActionManager(
                logger,
                threadPool,
                nodeBuilderHelper,
                activityContext,
                notificationService,
                configurationFactory,
                nodeRegistry,
                actionRequestCallbackfactory,
                userContextFactory);

            // referenceProviderFactory is built before the provider registrations in
            // RegisterProviders, and it is published as ReferenceProviderFactory. It takes the
            // unsolicitedActionHandler built just above, so that order must stay.
            IReferenceProviderFactory referenceProviderFactory = new ReferenceProviderFactory(
                activityContext,
                deviceCollectionService,
                templateCollectionService,
                unsolicitedActionHandler,
                menuMappingResolver,
                parameterBrowsePathBuilder,
                dotNetWrapper,
                resourceFileService,
                logger);

            // notificationHub shares threadPool, nodeBuilderHelper, activityContext and
            // nodeRegistry with unsolicitedActionHandler, so work queued by either runs on the
            // same pool.
            DeviceActionManagerProvider notificationHub = new DeviceActionManagerProvider(
                logger,
                threadPool,
                nodeBuilderHelper,
                activityContext,
                notificationService,
                parameterBrowsePathBuilder,
                nodeRegistry);

            // configurationWriter is one instance shared by actionRequestHub, registrationEngine,
            // two activity handlers and informationModelFactory, so writes from all of them go
            // through the same object.
            IConfigurationWriter configurationWriter = new DataSerializationService(statusSerializerAdapter, logger, dataSerializationService);
            // The three protocol request builders are passed in this order:
            // HartProtocolHandler, FfTransferMessageConverter, GpeMessageTranslator.
            // dotNetWrapper is shared by the first and last.
            IProtocolProvider actionRequestBinder = new ProtocolResolver(
                new List<IRequestBuilder>()
                {
                    new HartProtocolHandler(dotNetWrapper),
                    new FfTransferMessageConverter(),
                    new GpeMessageTranslator(dotNetWrapper)
                },
                deviceInformationService);
            // The adapter wraps notificationHub, and notificationHub is reached only through this
            // adapter, which actionRequestHub receives.
            IActionManagerResolver deviceActionAdapter = new SystemLocator(notificationHub);
            IBulkEditAccessor bulkEditAccessor = new BulkEditDataSourceAdapter(bulkEditDataSourceAccess, logger);
            // actionRequestHub is built without subscriptionManager or addressSpace. Both reach it
            // later through Attach, after they exist.
            RequestDispatcher actionRequestHub = new RequestDispatcher(
                deviceActionAdapter,
                logger,
                configurationSettings,
                configurationWriter,
                activityContext,
                unsolicitedActionHandler,
                parameterBrowsePathBuilder,
                communicationLockingManager,
                communicationManager,
                notificationService,
                actionRequestBinder,
                bulkEditAccessor);

            PublishHandlerFactory publishHandlerFactory = new PublishHandlerFactory(logger);
            IDeviceRegistrationBinder deviceRegistrationBinder = new AddressSpaceRegistrationImpl(activityContext, statusSerializerAdapter);
            // registrationEngine takes seventeen collaborators. The same statusSerializerAdapter
            // also appears inside statusSerializerWrapper, so the engine reaches that adapter both
            // directly and through the wrapper.
            UidGeneratorFactory registrationEngine = new UidGeneratorFactory(
                activityContext,
                validityRule,
                deviceCommunicator,
                deviceRegistrationBinder,
                deviceActivityState,
                menuPresenter,
                dataSerializationService,
                statusSerializerAdapter,
                logger,
                statusSerializerWrapper,
                resourceAccessor,
                aliasResolver,
                subUidRules,
                menuEntryProvider,
                dataSerializationAdapter,
                dotNetWrapper,
                configurationWriter);
            // menuTreeBuilder binds each DD item type in providerTypeRegistrations to its uid
            // generator type. It is shared with deviceMenuHandler, validityChecker,
            // activityObserver and informationModelFactory, and registered into
            // registrationEngine.
            IMenuTreeBuilder menuTreeBuilder = new ReferenceProviderRouter(providerTypeRegistrations, registrationEngine);
            IDeviceMenuHandler deviceMenuHandler = new ActivityBinding(statusSerializerAdapter, menuTreeBuilder, logger);
            // registrationTracker uses the six menu-style bindings in nodeAttributeBindings. It
            // feeds blockManagementProvider, activityObserver and informationModelFactory, and is
            // registered into registrationEngine.
            IRegistrationTracker registrationTracker = new ProviderRouter(nodeAttributeBindings, registrationEngine);
            IBlockManagementProvider blockManagementProvider = new ProviderTypeRouter(registrationTracker, deviceActivityState);
            IValidityChecker validityChecker = new BlockManagementBinding(statusSerializerAdapter, validityRule, blockManagement, logger, menuTreeBuilder);
            IStatusReporter statusReporter = new IStatusReporter(logger);
            // The bindings share statusSerializerAdapter, activityContext, subUidRules and
            // configurationWriter with the rest of the model. Only ActivityHandlerBasic and
            // ActivityHandlerCommon are built without arguments.
            var activityBindings = new List<IActivityBinding>()
            {
                new ActivityHandlerNode(statusSerializerAdapter, statusReporter, activityContext, subUidRules, logger),
                new ActivityHandlerDevice(statusSerializerAdapter, statusReporter, activityContext, subUidRules, logger),
                new ActivityHandlerBasic(),
                new ActivityHandlerCommon(),
                new ActivityHandlerSerialization(dataSerializationService),
                new ActivityHandlerDeviceInfo(activityContext, statusSerializerAdapter, logger),
                new ActivityHandlerBlock(activityContext, statusSerializerAdapter, subUidRules, configurationWriter, logger),
                new ActivityHandlerMenu(activityContext, statusSerializerAdapter, configurationWriter, logger)
            };
            // The activity bindings are handed to statusReporter right after it is built and
            // before it is passed to deviceCollectionObserver and informationModelFactory, so
            // those consumers receive a reporter that already has its bindings.
            statusReporter.RegisterBindings(activityBindings);
            IPackageFileProvider packageFileProvider = new IPackageFileProvider(logger);
            IDeviceCollectionObserver deviceCollectionObserver = new ResourceFileBinding(resourceFileService, statusSerializerAdapter, statusReporter, packageFileProvider, logger);
            IActivityObserver activityObserver = new ProviderRegistry(registrationTracker, menuTreeBuilder, statusSerializerAdapter, menuEntryProvider, logger);
            // informationModelFactory is the main consumer of the earlier objects. It must be
            // built after registrationTracker, blockManagementProvider, activityObserver,
            // validityChecker and deviceCollectionObserver, all of which it takes directly.
            // subscriptionManager and addressSpace are supplied later through Attach.
            AttributeProviderFactory informationModelFactory = new AttributeProviderFactory(
                registrationTracker,
                publishHandlerFactory,
                blockManagementProvider,
                menuNodeSource,
                parameterBrowsePathBuilder,
                logger,
                activityObserver,
                menuTreeBuilder,
                nodeStore,
                activityContext,
                registrationEngine,
                validityChecker,
                validityRule,
                configurationWriter,
                menuPresenter,
                resourceFileService,
                deviceCollectionObserver,
                statusReporter,
                bulkEditAccessor,
                bulkEditDataSourceAccess,
                packageService,
                deviceInformationService);
            // The holder is built around informationModelFactory, so informationModelFactory must
            // exist before nodeBuilder, which needs the holder.
            ITypeMapper attributeProviderHolder = new AttributeRegistry(informationModelFactory);
            INodeBuilder nodeBuilder = new ProviderNodeBuilder(
                nodeFactoryStorage,
                contentNotifier,
                referenceProviderFactory,
                nodeRegistry,
                activityRoot,
                attributeProviderHolder,
                informationModelFactory);
            ISubscriptionListenerFactory subscriptionPolicy = new PublishingListenerFactory();
            // The registration object takes activityRoot and attributeProviderHolder, the same
            // instances given to nodeBuilder. Providers registered through it are visible to
            // nodeBuilder by sharing these objects, not by copying.
            IAddressSpaceRegistration addressSpaceRegistration = new ProviderTypeRegistrar(activityRoot, attributeProviderHolder);
            // Providers are registered on addressSpaceRegistration before nodeBuilder is attached
            // to contentNotifier and before addressSpace exists. Any node building that
            // nodeBuilder or addressSpace triggers therefore already sees the full reference and
            // attribute provider tables filled by RegisterProviders.
            RegisterProviders(addressSpaceRegistration);
            // nodeBuilder is attached here, but addressSpace is attached to the same
            // contentNotifier only at the end of the wiring. Until then contentNotifier holds only
            // nodeBuilder.
            contentNotifier.NodeBuilder = nodeBuilder;
            // registrationEngine was built before registrationTracker, deviceMenuHandler and
            // menuTreeBuilder, which themselves take registrationEngine in their constructors.
            // This two-step pattern (construct with the engine, then Register back into it) closes
            // that circular dependency, so these calls must stay after the three objects are
            // built.
            registrationEngine.Register(registrationTracker);
            registrationEngine.Register(deviceMenuHandler);
            registrationEngine.Register(menuTreeBuilder);

            // addressSpace takes nodeBuilder and the same nodeRegistry that is published as
            // NodeRegistry. Nodes reached through AddressSpace and through NodeRegistry therefore
            // come from one registry.
            IAddressSpace addressSpace = new AddressSpace(nodeBuilder, nodeRegistry, logger);
            // subscriptionPolicy and deviceSubscriptionHandler are created only to be passed here.
            // This manager is their only holder in the shown wiring.
            ISubscriptionManager subscriptionManager = new InformationModelSubscriptionManager(deviceSubscriptionHandler, subscriptionPolicy, logger, deviceInformationService);
            // subscriptionDispatcher reads from addressSpace, so it can only be built after
            // addressSpace. deviceInfoProvider is the same instance that contentNotifier received.
            IActionStarter subscriptionDispatcher = new DeviceActivityStarter(addressSpace);
            // The monitor takes actionRequestHub, the dispatcher and the shared threadPool. It is
            // built before activityManager because activityManager takes it as a constructor
            // argument.
            IActionInvoker addressSpaceMonitor = new ActivityExecutor(actionRequestHub, subscriptionDispatcher, threadPool, logger);
            // publishHandlerFactory receives three sources in this order: addressSpaceMonitor,
            // subscriptionManager, addressSpace. publishHandlerFactory was handed to
            // informationModelFactory earlier, so it is already shared when sources are added.
            publishHandlerFactory.Context = addressSpaceMonitor;
            // subscriptionManager is attached to informationModelFactory and actionRequestHub
            // after both were constructed, because subscriptionManager is created after them.
            // Every object that needs it gets it through Attach rather than through its
            // constructor.
            informationModelFactory.SubscriptionManager = subscriptionManager;
            publishHandlerFactory.SubscriptionManager = subscriptionManager;
            actionRequestHub.SetSubscriptionManager(subscriptionManager);
            // addressSpace can only be registered and attached once it exists, and it needs
            // nodeBuilder first. This is why all of its Register, Attach and AddSource calls are
            // grouped after its construction rather than with the other registrations.
            registrationEngine.AddressSpace = addressSpace;
            informationModelFactory.AddressSpace = addressSpace;
            publishHandlerFactory.AddressSpace = addressSpace;
            actionRequestHub.SetAddressSpace(addressSpace);
            contentNotifier.AddressSpace = addressSpace;

            ActivityManager activityManager = new ActivityManager(addressSpace, addressSpaceMonitor, logger);

            // One ActivityManager instance backs all three activity-manager properties, so
            // IActivityManager, ISubscriptionActivityManager and IAdministrationActivityManager
            // callers share its state. Replacing one property later does not replace the other
            // two.
            this.ActivityManager = activityManager;
            this.SubscriptionActivityManager = activityManager;
            this.AdministrationActivityManager = activityManager;
            // The same unsolicitedActionHandler instance is published as both
            // UnsolicitedUiActionManager and UnsolicitedUiDeviceActionManager. The same object was
            // also passed into referenceProviderFactory and actionRequestHub, so all of these
            // paths share one handler.
            this.UnsolicitedUiActionManager = unsolicitedActionHandler;
            this.NodeRegistry = nodeRegistry;
            this.AddressSpace = addressSpace;
            this.SubscriptionManager = subscriptionManager;
            this.AddressSpaceRegistration = addressSpaceRegistration;
            // NodeFactory is the contentNotifier, not nodeBuilder. nodeBuilder was attached to
            // contentNotifier above, so callers of NodeFactory reach nodeBuilder only through that
            // attachment.
            this.NodeFactory = contentNotifier;
            this.ReferenceProviderFactory = referenceProviderFactory;
            this.ParameterBrowsePathBuilder = parameterBrowsePathBuilder;
            this.UnsolicitedUiDeviceActionManager = unsolicitedActionHandler;
            // AttributeProviderFactory is the informationModelFactory itself, the same object
            // wrapped by attributeProviderHolder and passed to nodeBuilder. Attribute lookups from
            // outside and from node building therefore go to one instance.
            this.AttributeProviderFactory = informationModelFactory;
        }

        /// <summary>
        /// Gets or sets the Unsolicited Device Action manager
        /// </summary>
        public IUnsolicitedUiDeviceActionManager UnsolicitedUiDeviceActionManager
        {
            get { return this.unsolicitedDeviceActionStore; }
            set { this.unsolicitedDeviceActionStore = value; }
        }

        /// <summary>
        /// Gets or sets the addressspace
        /// </summary>
        public IAddressSpace AddressSpace
        {
            get { return this.addressSpaceStore; }
            set { this.addressSpaceStore = value; }
        }

        /// <summary>
        /// Gets or sets the node registry
        /// </summary>
        public INodeRegistry NodeRegistry
        {
            get { return this.nodeRegistryStore; }
            set { this.nodeRegistryStore = value; }
        }

        /// <summary>
        /// Gets or sets the node factory
        /// </summary>
        public INodeFactory NodeFactory
        {
            get { return this.nodeFactoryStore; }
            set { this.nodeFactoryStore = value; }
        }

        /// <summary>
        /// Gets or sets the parameter browse path builder
        /// </summary>
        public IParameterBrowsePathBuilder ParameterBrowsePathBuilder
        {
            get { return this.browsePathBuilderStore; }
            set { this.browsePathBuilderStore = value; }
        }

        /// <summary>
        /// Gets or sets the reference provider factory
        /// </summary>
        public IReferenceProviderFactory ReferenceProviderFactory
        {
            get { return this.referenceProviderFactoryStore; }
            set { this.referenceProviderFactoryStore = value; }
        }

        /// <summary>
        /// Gets or sets the subscription activity manager
        /// </summary>
        public ISubscriptionActivityManager SubscriptionActivityManager
        {
            get { return this.subscriptionActivityStore; }
            set { this.subscriptionActivityStore = value; }
        }

        /// <summary>
        /// Gets or sets the activity manager
        /// </summary>
        public IActivityManager ActivityManager
        {
            get { return this.activityManagerStore; }
            set { this.activityManagerStore = value; }
        }

        /// <summary>
        /// Gets or sets the administration activity manager
        /// </summary>
        public IAdministrationActivityManager AdministrationActivityManager
        {
            get { return this.administrationActivityStore; }
            set { this.administrationActivityStore = value; }
        }

        /// <summary>
        /// Gets or sets the unsolicited ui action manager.
        /// </summary>
        public IUnsolicitedUiActionManager UnsolicitedUiActionManager
        {
            get { return this.unsolicitedUiActionStore; }
            set { this.unsolicitedUiActionStore = value; }
        }

        /// <summary>
        /// Gets or sets the address space registration
        /// </summary>
        public IAddressSpaceRegistration AddressSpaceRegistration
        {
            get { return this.addressSpaceRegistrationStore; }
            set { this.addressSpaceRegistrationStore = value; }
        }

        /// <summary>
        /// Gets or sets the subscription manager
        /// </summary>
        public ISubscriptionManager SubscriptionManager
        {
            get { return this.subscriptionManagerStore; }
            set { this.subscriptionManagerStore = value; }
        }

        /// <summary>
        /// Gets or sets the attribute provider factory
        /// </summary>
        public IAttributeProviderFactory AttributeProviderFactory
        {
            get { return this.attributeProviderFactoryStore; }
            set { this.attributeProviderFactoryStore = value; }
        }

        /// <summary>
        /// Registers the providers
        /// </summary>
        /// <param name="registration">The address space registration</param>
        private void RegisterProviders(IAddressSpaceRegistration registration)
        {
            // RootNode is the only type bound to RootReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(RootNode) },
                ProviderType = typeof(RootReferenceProvider)
            });

            // ObjectsNode gets three providers from separate calls: the device folder here, then
            // the template folder and the historic folder further down.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ObjectsNode) },
                ProviderType = typeof(DeviceFolderReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DeviceSetNode) },
                ProviderType = typeof(DeviceSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DeviceNode) },
                ProviderType = typeof(DeviceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DeviceNode) },
                ProviderType = typeof(DeviceTemplateReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ObjectsNode) },
                ProviderType = typeof(TemplateFolderReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TemplateSetNode) },
                ProviderType = typeof(TemplateSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TemplateNode) },
                ProviderType = typeof(TemplateReferenceProvider)
            });

            // CurrentViewNode, HistoricViewNode, OfflineViewNode and OnlineViewNode each get both
            // workspace reference providers, one call apiece. Offline, online and current views
            // also get DdTemplateProvider, the current view through a later call.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CurrentViewNode) },
                ProviderType = typeof(EditWorkspaceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CurrentViewNode) },
                ProviderType = typeof(NonEditWorkspaceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ObjectsNode) },
                ProviderType = typeof(HistoricFolderReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(HistoricSetNode) },
                ProviderType = typeof(HistoricSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(HistoricDeviceNode) },
                ProviderType = typeof(HistoricDeviceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(HistoricViewNode) },
                ProviderType = typeof(EditWorkspaceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(HistoricViewNode) },
                ProviderType = typeof(NonEditWorkspaceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopologyElementNode) },
                ProviderType = typeof(TopologyElementReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DdTemplateSetNode) },
                ProviderType = typeof(DdTemplateSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OfflineViewNode) },
                ProviderType = typeof(EditWorkspaceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OfflineViewNode) },
                ProviderType = typeof(NonEditWorkspaceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OfflineViewNode) },
                ProviderType = typeof(DdTemplateProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OnlineViewNode) },
                ProviderType = typeof(EditWorkspaceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OnlineViewNode) },
                ProviderType = typeof(NonEditWorkspaceReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OnlineViewNode) },
                ProviderType = typeof(DdTemplateProvider)
            });

            // A package can list several node types. Here both workspace node types share one
            // HostViewReferenceProvider registration.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(HostViewReferenceProvider)
            });

            // The three TopLevel providers in this group, and the adapted parameter and menu
            // providers below, also cover BlockNode. The other TopLevel providers cover only the
            // two workspace node types.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(TopLevelMenuReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(TopLevelFgAliasReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(TopLevelIdentifyReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(TopLevelResolutionReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(TopLevelOmittedOCRawReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(TopLevelSensingLimitsReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(TopLevelAnalogChannelReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(TopLevelDiscreteInputChannelReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BookmarkSetNode) },
                ProviderType = typeof(BookmarkSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(AdaptedParameterProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(AdaptedParameterRefProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(MenuReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnitRelationSetNode) },
                ProviderType = typeof(SourceUnitRelationReferenceAccessProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(RefreshRelationSetNode) },
                ProviderType = typeof(SourceRefreshRelationRefProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ParameterSetNode) },
                ProviderType = typeof(ParameterSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ActionSetNode) },
                ProviderType = typeof(ActionSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFunctionalGroupNode) },
                ProviderType = typeof(FunctionalGroupRefProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFunctionalGroupNode), typeof(FunctionalGroupNode) },
                ProviderType = typeof(SubFunctionalGroupRefProvider)
            });

            // ValueArrayNode and ListNode use DotNetReferenceProvider here, the same type that
            // menuMappingProviders also instantiates with dotNetWrapper in the constructor.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ValueArrayNode), typeof(ListNode) },
                ProviderType = typeof(DotNetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(RecordNode) },
                ProviderType = typeof(ArrayReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ReferenceArrayNode) },
                ProviderType = typeof(ParameterReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CollectionNode) },
                ProviderType = typeof(CollectionReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CriticalParameterSetNode) },
                ProviderType = typeof(VariableAliasReferenceProvider)
            });

            // CriticalParameterProvider is registered three times for different node sets: this
            // uid-based set, the variable and relation nodes, and the resource uid nodes. Each
            // call extends its coverage.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(UidNode),
                    typeof(UidRequestNode),
                    typeof(SubUidNode),
                    typeof(LinkNode),
                    typeof(BookmarkNode),
                    typeof(DefaultBlockMenuUidNode),
                    typeof(GraphNode)
                },
                ProviderType = typeof(CriticalParameterProvider)
            });

            // The uid-related sets differ by provider. MenuItemReferenceProvider includes
            // DefaultBlockMenuUidNode but not GraphNode, while MenuLabel, DisplayContent and
            // MenuAction include neither.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(UidNode),
                    typeof(UidRequestNode),
                    typeof(SubUidNode),
                    typeof(LinkNode),
                    typeof(BookmarkNode),
                    typeof(DefaultBlockMenuUidNode)
                },
                ProviderType = typeof(MenuItemReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(UidNode),
                    typeof(UidRequestNode),
                    typeof(SubUidNode),
                    typeof(LinkNode),
                    typeof(BookmarkNode)
                },
                ProviderType = typeof(MenuLabelReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(UidNode),
                    typeof(UidRequestNode),
                    typeof(SubUidNode),
                    typeof(LinkNode),
                    typeof(BookmarkNode),
                    typeof(GraphNode)
                },
                ProviderType = typeof(EnumerationMenuReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(UidNode),
                    typeof(UidRequestNode),
                    typeof(SubUidNode),
                    typeof(LinkNode),
                    typeof(BookmarkNode)
                },
                ProviderType = typeof(DisplayContentMenuReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(UidNode),
                    typeof(UidRequestNode),
                    typeof(SubUidNode),
                    typeof(LinkNode),
                    typeof(BookmarkNode)
                },
                ProviderType = typeof(MenuActionReferenceProvider)
            });

            // ParameterProvider is the only uid-group provider that also covers VariableNode.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(UidNode),
                    typeof(UidRequestNode),
                    typeof(BookmarkNode),
                    typeof(VariableNode),
                    typeof(SubUidNode),
                    typeof(LinkNode),
                    typeof(DefaultBlockMenuUidNode),
                    typeof(GraphNode)
                },
                ProviderType = typeof(ParameterProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(VariableNode),
                    typeof(UnitRelationNode),
                    typeof(RefreshRelationNode)
                },
                ProviderType = typeof(CriticalParameterProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ImageNode) },
                ProviderType = typeof(ImageNodeProvider)
            });

            // UserActionNode and UnsolicitedUiActionNode each get both UiActionProvider and
            // UiDeviceActionProvider, one call per pair.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode) },
                ProviderType = typeof(UiActionProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode) },
                ProviderType = typeof(UiDeviceActionProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnsolicitedUiActionNode) },
                ProviderType = typeof(UiActionProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnsolicitedUiActionNode) },
                ProviderType = typeof(UiDeviceActionProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CurrentViewNode) },
                ProviderType = typeof(DdTemplateProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockSetNode) },
                ProviderType = typeof(BlockSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockNode) },
                ProviderType = typeof(BlockReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DefaultBlockMenuNode) },
                ProviderType = typeof(DefaultBlockMenuReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockNode) },
                ProviderType = typeof(BlockMenuReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceMenuNode) },
                ProviderType = typeof(ResourceMenuRefProvider)
            });

            // ResourceUidNode and ResourceSubUidNode share four providers, registered in the order
            // ResourceUid, CriticalParameter, ResourceUidMenu, ResourceSubUid.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode), typeof(ResourceSubUidNode) },
                ProviderType = typeof(ResourceUidRefProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode), typeof(ResourceSubUidNode) },
                ProviderType = typeof(CriticalParameterProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode), typeof(ResourceSubUidNode) },
                ProviderType = typeof(ResourceUidMenuRefProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode), typeof(ResourceSubUidNode) },
                ProviderType = typeof(ResourceSubUidRefProvider)
            });


            // Node Attribute Providers
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BaseNode) },
                ProviderType = typeof(BaseNodeFieldMapper)
            });

            // AccessControlNode gets a mapper and an attribute provider as two separate
            // registrations.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AccessControlNode) },
                ProviderType = typeof(AccessControlNodeMapper)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AccessControlNode) },
                ProviderType = typeof(AccessControlNodeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFunctionalGroupNode), typeof(FunctionalGroupNode) },
                ProviderType = typeof(FgMembershipAccessConstraintNodeMapper)
            });

            // NameAttributeProvider is registered twice: here for FunctionalGroupNode, and later
            // for the reference array, list, record and value array nodes.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(FunctionalGroupNode) },
                ProviderType = typeof(NameAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFgAliasNode), typeof(VariableAliasNode) },
                ProviderType = typeof(AliasAttributeProvider)
            });

            // ValueTypeAttributeProvider is registered separately for RecordNode, ValueArrayNode
            // and VariableNode.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(RecordNode) },
                ProviderType = typeof(ValueTypeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ValueArrayNode) },
                ProviderType = typeof(ValueTypeAttributeProvider)
            });

            // VariableNode collects most of the attribute providers that follow, one call each,
            // plus shared entries further down such as InformationNode, Type, UiNodeUsage and
            // TypeParameter.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(IdentityAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(ValueStateAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(StatusAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(ValueTypeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(HandlingAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(DisplayAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(SourceUnitRelationAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode), typeof(ReferenceArrayNode) },
                ProviderType = typeof(InformationNodeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode), typeof(ReferenceArrayNode) },
                ProviderType = typeof(TypeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(ParameterAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(ValueAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(EnumerationsAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(RangeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(HelpAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(LabelAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UidNode) },
                ProviderType = typeof(MenuChangeNotifierAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UidRequestNode) },
                ProviderType = typeof(MenuRequestNotifierAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(SubUidNode) },
                ProviderType = typeof(SubUidMenuNotifierAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ImageNode) },
                ProviderType = typeof(MenuStyleAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ImageNode) },
                ProviderType = typeof(FormatAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(LinkNode) },
                ProviderType = typeof(RefreshActionAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AxisNode) },
                ProviderType = typeof(AxisChartReferencesProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(PluginNode) },
                ProviderType = typeof(PluginAttributeProvider)
            });

            // AxisNode gets three providers: chart references, minimum value and maximum value.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AxisNode) },
                ProviderType = typeof(AxisChartMinValComputationalMethod)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AxisNode) },
                ProviderType = typeof(AxisChartMaxValComputationalMethod)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OfflineViewNode), typeof(OnlineViewNode) },
                ProviderType = typeof(ViewPathAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(NonEditWorkspaceNode), typeof(EditWorkspaceNode) },
                ProviderType = typeof(WorkspaceActiveUserContextAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockNode) },
                ProviderType = typeof(BlockNodeMapper)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockNode) },
                ProviderType = typeof(BlockNodeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(NonEditWorkspaceNode), typeof(EditWorkspaceNode) },
                ProviderType = typeof(WorkspaceNodeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode), typeof(UserActionNode) },
                ProviderType = typeof(UiNodeUsageProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DefaultBlockMenuNode) },
                ProviderType = typeof(DefaultBlockMenuRelationshipAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DefaultBlockMenuUidNode) },
                ProviderType = typeof(DefaultBlockMenuUidAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BookmarkNode) },
                ProviderType = typeof(DataTypeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BookmarkNode) },
                ProviderType = typeof(BookmarkAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ArithmeticVariableNode) },
                ProviderType = typeof(ArithmeticAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EnumeratedVariableNode) },
                ProviderType = typeof(EnumeratedAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BitEnumeratedVariableNode) },
                ProviderType = typeof(BitEnumeratedAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BitVariableNode) },
                ProviderType = typeof(BitAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(IndexVariableNode) },
                ProviderType = typeof(IndexAttributeProvider)
            });

            // DateVariableNode, StringVariableNode and BooleanVariableNode all use
            // StringAttributeProvider. TimeVariableNode has its own TimeAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DateVariableNode) },
                ProviderType = typeof(StringAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TimeVariableNode) },
                ProviderType = typeof(TimeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(StringVariableNode) },
                ProviderType = typeof(StringAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BooleanVariableNode) },
                ProviderType = typeof(StringAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ByteArrayVariableNode) },
                ProviderType = typeof(ByteArrayAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DdTemplateNode) },
                ProviderType = typeof(DdTemplateAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ReferenceArrayNode) },
                ProviderType = typeof(MemberAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ReferenceArrayNode), typeof(ListNode), typeof(RecordNode), typeof(ValueArrayNode) },
                ProviderType = typeof(NameAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CollectionNode), typeof(RecordNode), typeof(ListNode), typeof(ValueArrayNode) },
                ProviderType = typeof(SubNodeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CollectionNode), typeof(RecordNode), typeof(ListNode), typeof(ValueArrayNode), typeof(VariableNode) },
                ProviderType = typeof(TypeParameterAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CollectionNode), typeof(RecordNode) },
                ProviderType = typeof(HelpResolver)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ListNode), typeof(ValueArrayNode) },
                ProviderType = typeof(ValueNumberAttributeProvider)
            });

            // UserActionNode gets both a device rule and a route rule, as two registrations.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode) },
                ProviderType = typeof(UserActionDeviceRule)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode) },
                ProviderType = typeof(UserActionRouteRule)
            });

            // UnitRelationNode and RefreshRelationNode share both view-condition providers.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnitRelationNode), typeof(RefreshRelationNode) },
                ProviderType = typeof(ViewConditionAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnitRelationNode), typeof(RefreshRelationNode) },
                ProviderType = typeof(RelationViewConditionAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(GraphNode) },
                ProviderType = typeof(GraphInterfaceProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceImageNode) },
                ProviderType = typeof(ResourceImageNodeMapper)
            });

            // ResourceAxisNode gets four mappers: node, range, scale and label.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceAxisNode) },
                ProviderType = typeof(ResourceAxisNodeMapper)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceAxisNode) },
                ProviderType = typeof(ResourceAxisRangeMapper)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceAxisNode) },
                ProviderType = typeof(ResourceAxisScaleMapper)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceAxisNode) },
                ProviderType = typeof(ResourceAxisLabelMapper)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode) },
                ProviderType = typeof(ResourceUidNodeMapper)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceSubUidNode) },
                ProviderType = typeof(ResourceSubUidNodeMapper)
            });
        }
    }
}

/*
 * Builds the information model's object graph by hand. One call to CreateWithoutContainer
 * constructs every collaborator from the caller's services and shares single instances, such as
 * the node registry, reference store, thread pool and status XML factory, across many consumers.
 * It then publishes a chosen few through properties. Some objects are needed before they can
 * exist, so they are wired in two phases: first through constructors, then through property
 * setters or Set methods once subscriptionManager and addressSpace are built. RegisterProviders
 * fills the address space registration with reference and attribute provider types keyed by node
 * type, and it runs before the address space is created. The thirteen published properties are
 * plain fields that stay null until a successful call, and a second successful call builds a fresh
 * graph and overwrites all of them.
 */
extern alias FrameworkCore;
extern alias Implementation;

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
    using Velledex.CCS.InformationModel.Factory;
    using Velledex.CCS.InformationModel.Fdi.Attributes;
    using Velledex.CCS.InformationModel.Fdi.BulkEdit;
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
        /// <summary>
        /// Backing fields for the thirteen public properties. Nothing in this class reads them
        /// except the getters, and they keep the C# default of null until CreateWithoutContainer or
        /// a setter assigns them.
        /// </summary>
        private IUnsolicitedUiDeviceActionManager unsolicitedDeviceActionStore;
        private IAddressSpace addressSpaceStore;
        private INodeRegistry nodeRegistryStore;
        private INodeFactory nodeFactoryStore;
        private IParameterBrowsePathBuilder browsePathBuilderStore;
        private IReferenceProviderFactory referenceProviderFactoryStore;
        /// <summary>
        /// After wiring, subscriptionActivityStore, activityManagerStore and
        /// administrationActivityStore all hold the one ActivityManager built near the end of
        /// CreateWithoutContainer.
        /// </summary>
        private ISubscriptionActivityManager subscriptionActivityStore;
        private IActivityManager activityManagerStore;
        private IAdministrationActivityManager administrationActivityStore;
        /// <summary>
        /// After wiring, this field and unsolicitedDeviceActionStore hold the same
        /// UnsolicitedUiActionManager instance.
        /// </summary>
        private IUnsolicitedUiActionManager unsolicitedUiActionStore;
        private IAddressSpaceRegistration addressSpaceRegistrationStore;
        private ISubscriptionManager subscriptionManagerStore;
        /// <summary>
        /// The field is typed as the interface. The wiring keeps the concrete
        /// AttributeProviderFactory in a local so that it can use that class's SubscriptionManager
        /// and AddressSpace setters before publishing.
        /// </summary>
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
            // statusXmlFactory wraps the caller's statusSerializer and is the most widely shared
            // object here. xmlReferenceWriter, bookmarkXmlConverter, elementUpdater,
            // uidGeneratorFactory, actionUidGenerator, protocolResolver, valueResolver,
            // elementWriter and five of the activity bindings all receive this one instance.
            IStatusXmlFactory statusXmlFactory = new StatusXmlWriter(statusSerializer);
            // xmlReferenceWriter is built on statusXmlFactory and reaches only
            // uidGeneratorFactory, so it must be constructed before that factory.
            IXmlReferenceWriter xmlReferenceWriter = new ItemElementBuilder(statusXmlFactory);
            // referenceValidator takes no constructor arguments and is passed only to
            // uidGeneratorFactory.
            IReferenceValidator referenceValidator = new SupportedReferenceFilter();
            // menuStyleProvider has two consumers: uidGeneratorFactory, and referenceResolver,
            // which pairs it with menuStyleWriterFactory.
            IMenuStyleProvider menuStyleProvider = new MenuStyleResolver();
            // referenceStore is one instance handed to writeRelationProvider,
            // unsolicitedActionHandler, referenceProviderFactory, deviceActionManagerProvider,
            // requestDispatcher, elementUpdater, uidGeneratorFactory, five activity bindings and
            // attributeProviderFactory. Its class comes from the FrameworkCore alias and is not
            // the class used for deviceSubscriptionHandler.
            IReferenceStore referenceStore = new FrameworkCore::SubscriptionRegistry();
            // rootNodeIdProvider goes only to nodeBuilder, which is built much later. Nothing else
            // in the wiring sees it.
            IRootNodeIdProvider rootNodeIdProvider = new NodeIdGenerator();
            // A single nodeRegistry is created here and shared by uiElementBuilder,
            // unsolicitedActionHandler, deviceActionManagerProvider, nodeBuilder and addressSpace, and it is
            // published as NodeRegistry.
            INodeRegistry nodeRegistry = new NodeRegistry(logger);
            // uiElementBuilder wraps the shared nodeRegistry and is handed only to
            // attributeProviderFactory.
            IUiElementBuilder uiElementBuilder = new NodeXmlCache(nodeRegistry);
            // actionTypeReader is used only by uidGeneratorFactory.
            IActionTypeReader actionTypeReader = new ActionTypeResolver(logger);
            // The pool is created with the value 100 and with settings.UsePrivateThreadPool.
            // settings is dereferenced here, so a null settings argument throws before any wiring
            // happens. The one pool is shared by unsolicitedActionHandler, deviceActionManagerProvider and
            // actionInvoker.
            InformationModelThreadPool threadPool = new InformationModelThreadPool(logger, 100, settings.UsePrivateThreadPool);
            // typeLookup takes no constructor arguments. It must exist before both nodeBuilder and
            // addressSpaceRegistration are built, because each of them takes it.
            ITypeLookup typeLookup = new TypeRelationCache();
            // The Implementation:: prefix selects the second SubscriptionRegistry class. This
            // object is typed ISubscriptionManager2, not the ISubscriptionManager alias declared
            // among the usings.
            ISubscriptionManager2 deviceSubscriptionHandler = new Implementation::SubscriptionRegistry();
            // These four providers are used only by parameterBrowsePathBuilder. Only
            // ConfigurationReferenceProvider4 needs dotNetWrapper.
            var menuMappingProviders = new List<IReferenceNodeTypes>()
            {
                new ConfigurationReferenceProvider2(),
                new ConfigurationReferenceProvider6(),
                new DdItemReferenceProvider2(),
                new ConfigurationReferenceProvider4(dotNetWrapper)
            };

            // Twenty mappings from DD item type to generator type. Only Type objects are stored,
            // not instances. Variable and Bit both map to ParameterUidGenerator, so nineteen
            // distinct generator types appear. A DD item type left out of this list gets no entry
            // from this method in ddElementWriterFactory.
            var providerTypeRegistrations = new List<ITypeProvider>()
            {
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Menu), typeof(MenuElementRouter)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.RowBreak), typeof(RowBreakUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.ColumnBreak), typeof(ColumnBreakUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Collection), typeof(CollectionUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Record), typeof(MenuConverter)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.ValueArray), typeof(MenuXmlBuilder)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.List), typeof(MenuDefinitionWriter)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Variable), typeof(ParameterUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Bit), typeof(ParameterUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.ConstantItem), typeof(ConstantItemXmlGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Chart), typeof(ChartUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Source), typeof(ReferenceXmlBuilder)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Grid), typeof(GridUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Vector), typeof(VectorXmlBuilder)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.WriteAsOne), typeof(SubUidElementWriter)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Image), typeof(ValidityImageBuilder)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.EditDisplay), typeof(EditDisplayUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Graph), typeof(GraphUidGenerator)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Action), typeof(ReferenceItemWriter)),
                new GeneratorMapping(typeof(Configuration.Interfaces.Items.DDItem.Plugin), typeof(ValidityAttributeParser))
            };

            // The element converters that read serialized values (maximum and minimum value,
            // units, x increment, x initial) take dataSerializationService. The others need no
            // arguments. The list goes only to providerLookup.
            var referenceProviderRegistrations = new List<INamedProvider>()
            {
                new HeightNode(),
                new HelpNode(),
                new ItemIdNode(),
                new LabelNode(),
                new LengthNode(),
                new LineColorNode(),
                new LineTypeNode(),
                new MaximumValueNode(dataSerializationService),
                new MinimumValueNode(dataSerializationService),
                new NumberOfPointsNode(),
                new OrientationNode(),
                new ScalingNode(),
                new UnitsNode(dataSerializationService),
                new ValidityNode(),
                new VisibilityNode(),
                new WaveFormTypeNode(),
                new WidthNode(),
                new XIncrementNode(dataSerializationService),
                new XInitialNode(dataSerializationService),
                new ChartTypeElement(),
                new HandlingElement(),
                new CycleTimeElement(),
                new EmphasisElement()
            };

            // The child rules are used only by ddItemTypeFilter, one for each parent DD item type
            // whose children are checked.
            var workspaceNodeProviders = new List<ITypeCollectionProvider>()
            {
                new ChartChildRule(),
                new CollectionChildRule(),
                new EditDisplayChildRule(),
                new GraphChildRule(),
                new GridChildRule(),
                new LinkChildRule(),
                new ListChildRule(),
                new MenuChildRule(),
                new RecordChildRule(),
                new SourceChildRule(),
                new ValueArrayChildRule(),
                new VectorChildRule(),
                new WaveFormChildRule(),
                new WriteAsOneChildRule()
            };

            // These menu-style resolvers go only to menuStyleResolverFactory, one for each element name:
            // Menu, Window, Dialog, Group, Page, Table, UidLayoutInformation, Link.
            var menuMappingStrategyBindings = new List<IMenuStyleNamed>()
            {
                new MenuStyleGenerator(),
                new MenuStyleNode(),
                new DialogItem(),
                new MenuResolver(),
                new PageItemGenerator(),
                new TableMenuStyle(),
                new UidMenuStyle(),
                new LinkMenuStyleResolver()
            };

            // The list is filled one menu style at a time: Menu, Window, Dialog, Group, Page,
            // Table. Each style is paired with its uid generator type, giving six entries for
            // menuStyleWriterFactory.
            var nodeAttributeBindings = new List<IMenuStyleTypeProvider>();

            // menuStyleBinding is reused for each mapping. Each new MenuStyleMapping is a separate
            // object, and reassigning the variable does not change entries already added to the
            // list.
            var menuStyleBinding = new MenuStyleMapping(ImsMenuStyle.Menu, typeof(MenuUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new MenuStyleMapping(ImsMenuStyle.Window, typeof(WindowUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new MenuStyleMapping(ImsMenuStyle.Dialog, typeof(DialogUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new MenuStyleMapping(ImsMenuStyle.Group, typeof(GroupUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            menuStyleBinding = new MenuStyleMapping(ImsMenuStyle.Page, typeof(PageUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);
            // Adding a menu style means adding another MenuStyleMapping pair here. The resolvers
            // in menuMappingStrategyBindings go to a different factory and supply no generator
            // types to menuStyleWriterFactory.
            menuStyleBinding = new MenuStyleMapping(ImsMenuStyle.Table, typeof(TableUidGenerator));
            nodeAttributeBindings.Add(menuStyleBinding);

            // parameterBrowsePathBuilder uses the four menuMappingProviders and is shared by
            // nodeFactory, referenceProviderFactory, deviceActionManagerProvider, requestDispatcher and
            // attributeProviderFactory.
            IParameterBrowsePathBuilder parameterBrowsePathBuilder = new ParameterBrowsePathBuilder(menuMappingProviders, logger);
            // writeRelationProvider reads from referenceStore and has one consumer,
            // attributeProviderFactory.
            IWriteRelationProvider writeRelationProvider = new WriteAsOneRelationsSource(referenceStore);
            // ddItemTypeFilter holds the fourteen child rules and is shared by uidGeneratorFactory
            // and elementWriter.
            IDdItemTypeFilter ddItemTypeFilter = new ChildRuleRegistry(workspaceNodeProviders);
            // referenceFilter needs only the logger. uidGeneratorFactory and
            // attributeProviderFactory receive the same instance.
            IReferenceFilter referenceFilter = new DdItemReferenceCollector(logger);
            // menuStyleResolverFactory is built from the eight menuMappingStrategyBindings and is
            // passed only to uidGeneratorFactory.
            IMenuStyleResolverFactory menuStyleResolverFactory = new GeneratorRegistry(menuMappingStrategyBindings);
            // providerLookup wraps the twenty-three named element converters, and
            // uidGeneratorFactory is its only consumer.
            IProviderLookup providerLookup = new ElementRegistry(referenceProviderRegistrations);
            // activityTrackerProvider is created with the logger and handed to nodeFactory's
            // constructor. It is not published.
            ActivityTrackerProvider activityTrackerProvider = new ActivityTrackerProvider(logger);
            // menuMappingStrategies comes from the caller and is passed through unchanged. The
            // bindings built locally in menuMappingStrategyBindings go to menuStyleResolverFactory
            // instead.
            IMenuMappingResolver menuMappingResolver = new MenuMappingResolver(menuMappingStrategies);
            // nodeFactory receives parameterBrowsePathBuilder and activityTrackerProvider, the same
            // instances used by actionStarter and published as
            // ParameterBrowsePathBuilder.
            NodeFactory nodeFactory = new NodeFactory(logger, notificationService, parameterBrowsePathBuilder, activityTrackerProvider, deviceInformationService);
            // responseCallbackFactory is shared by exactly two objects: unsolicitedActionHandler
            // and deviceActionManagerProvider.
            IResponseCallbackFactory responseCallbackFactory = new ResponseCallbackFactory(logger);
            // unsolicitedActionHandler receives the shared threadPool and nodeRegistry. It is also
            // given to referenceProviderFactory and requestDispatcher, and published twice as a
            // manager.
            UnsolicitedUiActionManager unsolicitedActionHandler = new UnsolicitedUiActionManager(
                logger,
                threadPool,
                responseCallbackFactory,
                referenceStore,
                notificationService,
                configurationFactory,
                nodeRegistry,
                actionRequestCallbackfactory,
                userContextFactory);

            // referenceProviderFactory takes unsolicitedActionHandler, menuMappingResolver and
            // parameterBrowsePathBuilder, so it must be built after all three. This one instance
            // is later given to nodeBuilder and published as ReferenceProviderFactory.
            IReferenceProviderFactory referenceProviderFactory = new ReferenceProviderFactory(
                referenceStore,
                deviceCollectionService,
                templateCollectionService,
                unsolicitedActionHandler,
                menuMappingResolver,
                parameterBrowsePathBuilder,
                dotNetWrapper,
                resourceFileService,
                logger);

            // deviceActionManagerProvider shares threadPool, responseCallbackFactory, referenceStore and
            // nodeRegistry with unsolicitedActionHandler, so work queued by either runs on the
            // same pool.
            DeviceActionManagerProvider deviceActionManagerProvider = new DeviceActionManagerProvider(
                logger,
                threadPool,
                responseCallbackFactory,
                referenceStore,
                notificationService,
                parameterBrowsePathBuilder,
                nodeRegistry);

            // bookmarkXmlConverter is one instance shared by requestDispatcher, uidGeneratorFactory,
            // two activity handlers and attributeProviderFactory, so writes from all of them go
            // through the same object.
            BookmarkXmlConverter bookmarkXmlConverter = new BookmarkXmlConverter(statusXmlFactory, logger, dataSerializationService);
            // The three protocol request builders are passed in this order:
            // HartProtocolHandler, FfTransferMessageConverter, GpeMessageTranslator.
            // dotNetWrapper is shared by the first and last.
            IProtocolProvider protocolProvider = new ProtocolResolver(
                new List<IRequestBuilder>()
                {
                    new HartProtocolHandler(dotNetWrapper),
                    new FfTransferMessageConverter(),
                    new GpeMessageTranslator(dotNetWrapper)
                },
                deviceInformationService);
            // The adapter wraps deviceActionManagerProvider, and deviceActionManagerProvider is reached only through this
            // adapter, which requestDispatcher receives.
            IActionManagerResolver actionManagerResolver = new SystemLocator(deviceActionManagerProvider);
            // bulkEditCache wraps the caller's bulkEditDataSourceAccess. requestDispatcher and
            // attributeProviderFactory share it, and attributeProviderFactory also receives
            // bulkEditDataSourceAccess itself.
            BulkEditCache bulkEditCache = new BulkEditCache(bulkEditDataSourceAccess, logger);
            // requestDispatcher is built without subscriptionManager or addressSpace. Both reach it
            // later through Attach, after they exist.
            RequestDispatcher requestDispatcher = new RequestDispatcher(
                actionManagerResolver,
                logger,
                configurationSettings,
                bookmarkXmlConverter,
                referenceStore,
                unsolicitedActionHandler,
                parameterBrowsePathBuilder,
                communicationLockingManager,
                communicationManager,
                notificationService,
                protocolProvider,
                bulkEditCache);

            // publishHandlerFactory starts with only the logger. Its Context, SubscriptionManager
            // and AddressSpace are assigned near the end of the wiring, after it has already been
            // handed to attributeProviderFactory. Until those assignments run, it holds none of
            // the three from this method.
            PublishHandlerFactory publishHandlerFactory = new PublishHandlerFactory(logger);
            // elementUpdater combines referenceStore with statusXmlFactory and is consumed only by
            // uidGeneratorFactory.
            IElementUpdater elementUpdater = new AxisReferenceWriter(referenceStore, statusXmlFactory);
            // uidGeneratorFactory takes seventeen collaborators. The same statusXmlFactory
            // also appears inside xmlReferenceWriter, so the engine reaches that adapter both
            // directly and through the wrapper.
            UidGeneratorFactory uidGeneratorFactory = new UidGeneratorFactory(
                referenceStore,
                validityRule,
                actionTypeReader,
                elementUpdater,
                menuStyleProvider,
                referenceFilter,
                dataSerializationService,
                statusXmlFactory,
                logger,
                xmlReferenceWriter,
                menuStyleResolverFactory,
                providerLookup,
                subUidRules,
                ddItemTypeFilter,
                referenceValidator,
                dotNetWrapper,
                bookmarkXmlConverter);
            // ddElementWriterFactory binds each DD item type in providerTypeRegistrations to its uid
            // generator type. It is shared with actionUidGenerator, protocolResolver,
            // elementWriter and attributeProviderFactory, and registered into
            // uidGeneratorFactory.
            IDdElementWriterFactory ddElementWriterFactory = new DdItemGeneratorResolver(providerTypeRegistrations, uidGeneratorFactory);
            // actionUidGenerator needs ddElementWriterFactory in its constructor, so it must
            // follow that line.
            ActionUidGenerator actionUidGenerator = new ActionUidGenerator(statusXmlFactory, ddElementWriterFactory, logger);
            // menuStyleWriterFactory uses the six menu-style bindings in nodeAttributeBindings. It
            // feeds referenceResolver, elementWriter and attributeProviderFactory, and is
            // registered into uidGeneratorFactory.
            IMenuStyleWriterFactory menuStyleWriterFactory = new MenuGeneratorFactory(nodeAttributeBindings, uidGeneratorFactory);
            // referenceResolver pairs menuStyleWriterFactory with menuStyleProvider and is passed
            // only to attributeProviderFactory.
            IReferenceResolver referenceResolver = new MenuUidGenerator2(menuStyleWriterFactory, menuStyleProvider);
            // protocolResolver holds the MenuBuilderBase instance, not an object of the
            // ProtocolResolver class; that class was built earlier as protocolProvider for
            // requestDispatcher. The caller's blockManagement is used only here, and the result
            // goes only to attributeProviderFactory.
            IProtocolResolver protocolResolver = new MenuBuilderBase(statusXmlFactory, validityRule, blockManagement, logger, ddElementWriterFactory);
            // uidGeneratorRegistry is built with just the logger because GroupResourceWriter and
            // PageNode, in the list below, take the registry itself. The registry must therefore
            // exist before those bindings, which are then registered back into it.
            UidGeneratorRegistry uidGeneratorRegistry = new UidGeneratorRegistry(logger);
            // The bindings share statusXmlFactory, referenceStore, subUidRules and
            // bookmarkXmlConverter with the rest of the model. Only RowBreakItemWriter and
            // ColumnBreakResourceWriter are built without arguments.
            var activityBindings = new List<IStateWriter>()
            {
                new GroupResourceWriter(statusXmlFactory, uidGeneratorRegistry, referenceStore, subUidRules, logger),
                new PageNode(statusXmlFactory, uidGeneratorRegistry, referenceStore, subUidRules, logger),
                new RowBreakItemWriter(),
                new ColumnBreakResourceWriter(),
                new ConstantItemWriter(dataSerializationService),
                new ImageResourceBuilder(referenceStore, statusXmlFactory, logger),
                new ChartResourceWriter(referenceStore, statusXmlFactory, subUidRules, bookmarkXmlConverter, logger),
                new ParameterXmlBuilder(referenceStore, statusXmlFactory, bookmarkXmlConverter, logger)
            };
            // The activity bindings are handed to uidGeneratorRegistry right after it is built and
            // before it is passed to valueResolver and attributeProviderFactory, so
            // those consumers receive a reporter that already has its bindings.
            uidGeneratorRegistry.RegisterGenerators(activityBindings);
            // documentVersionWriter exists only to be passed to valueResolver.
            IDocumentVersionWriter documentVersionWriter = new ResourceFileModeProcessor(logger);
            // valueResolver is declared as ValueResolver while the object is a
            // ResourceMenuBuilder. It takes uidGeneratorRegistry after the bindings were
            // registered, and attributeProviderFactory is its only consumer.
            ValueResolver valueResolver = new ResourceMenuBuilder(resourceFileService, statusXmlFactory, uidGeneratorRegistry, documentVersionWriter, logger);
            // elementWriter takes both writer factories plus ddItemTypeFilter, so
            // menuStyleWriterFactory and ddElementWriterFactory must already exist. It is passed
            // only to attributeProviderFactory.
            IElementWriter elementWriter = new LinkElementBuilder(menuStyleWriterFactory, ddElementWriterFactory, statusXmlFactory, ddItemTypeFilter, logger);
            // attributeProviderFactory is the main consumer of the earlier objects. It must be
            // built after menuStyleWriterFactory, referenceResolver, elementWriter,
            // protocolResolver and valueResolver, all of which it takes directly.
            // subscriptionManager and addressSpace are supplied later through Attach.
            AttributeProviderFactory attributeProviderFactory = new AttributeProviderFactory(
                menuStyleWriterFactory,
                publishHandlerFactory,
                referenceResolver,
                writeRelationProvider,
                parameterBrowsePathBuilder,
                logger,
                elementWriter,
                ddElementWriterFactory,
                uiElementBuilder,
                referenceStore,
                uidGeneratorFactory,
                protocolResolver,
                validityRule,
                bookmarkXmlConverter,
                referenceFilter,
                resourceFileService,
                valueResolver,
                uidGeneratorRegistry,
                bulkEditCache,
                bulkEditDataSourceAccess,
                packageService,
                deviceInformationService);
            // The holder is built around attributeProviderFactory, so attributeProviderFactory must
            // exist before nodeBuilder, which needs the holder.
            ITypeMapper typeMapper = new AttributeRegistry(attributeProviderFactory);
            // nodeBuilder receives attributeProviderFactory twice: directly, and inside
            // typeMapper. It is not published itself. It is reached through NodeFactory once
            // NodeBuilder is set below, and addressSpace takes it as well.
            INodeBuilder nodeBuilder = new ProviderNodeBuilder(
                rootNodeIdProvider,
                nodeFactory,
                referenceProviderFactory,
                nodeRegistry,
                typeLookup,
                typeMapper,
                attributeProviderFactory);
            // subscriptionListenerFactory takes no constructor arguments.
            ISubscriptionListenerFactory subscriptionListenerFactory = new PublishingListenerFactory();
            // The registration object takes typeLookup and typeMapper, the same
            // instances given to nodeBuilder. Providers registered through it are visible to
            // nodeBuilder by sharing these objects, not by copying.
            IAddressSpaceRegistration addressSpaceRegistration = new ProviderTypeRegistrar(typeLookup, typeMapper);
            // Providers are registered on addressSpaceRegistration before nodeBuilder is attached
            // to nodeFactory and before addressSpace exists. Any node building that
            // nodeBuilder or addressSpace triggers therefore already sees the full reference and
            // attribute provider tables filled by RegisterProviders.
            RegisterProviders(addressSpaceRegistration);
            // nodeBuilder is attached here, but addressSpace is attached to the same
            // nodeFactory only at the end of the wiring. Until then nodeFactory holds only
            // nodeBuilder.
            nodeFactory.NodeBuilder = nodeBuilder;
            // uidGeneratorFactory was built before menuStyleWriterFactory, actionUidGenerator and
            // ddElementWriterFactory, which themselves take uidGeneratorFactory in their constructors.
            // This two-step pattern (construct with the engine, then hand them back to it) closes
            // that circular dependency, so these assignments must stay after the three objects are
            // built.
            uidGeneratorFactory.UidContext = menuStyleWriterFactory;
            // ViewContext is the only place actionUidGenerator is used after its construction.
            uidGeneratorFactory.ViewContext = actionUidGenerator;
            // OwnerGenerator receives the ddElementWriterFactory that was built with
            // uidGeneratorFactory as a constructor argument, so the two now hold references to
            // each other.
            uidGeneratorFactory.OwnerGenerator = ddElementWriterFactory;

            // addressSpace needs nodeBuilder and the shared nodeRegistry. It is built only after
            // RegisterProviders and the NodeBuilder assignment have run. It is then given to
            // actionStarter and activityManager, and set on uidGeneratorFactory,
            // attributeProviderFactory, publishHandlerFactory, requestDispatcher and nodeFactory.
            IAddressSpace addressSpace = new AddressSpace(nodeBuilder, nodeRegistry, logger);
            // subscriptionListenerFactory and deviceSubscriptionHandler are created only to be passed here.
            // This manager is their only holder in the shown wiring.
            ISubscriptionManager subscriptionManager = new InformationModelSubscriptionManager(deviceSubscriptionHandler, subscriptionListenerFactory, logger, deviceInformationService);
            // actionStarter reads from addressSpace, so it can only be built after
            // addressSpace. activityTrackerProvider is the same instance that nodeFactory received.
            IActionStarter actionStarter = new DeviceActivityStarter(addressSpace);
            // The monitor takes requestDispatcher, the dispatcher and the shared threadPool. It is
            // built before activityManager because activityManager takes it as a constructor
            // argument.
            IActionInvoker actionInvoker = new ActivityExecutor(requestDispatcher, actionStarter, threadPool, logger);
            // publishHandlerFactory receives three sources in this order: actionInvoker,
            // subscriptionManager, addressSpace. publishHandlerFactory was handed to
            // attributeProviderFactory earlier, so it is already shared when sources are added.
            publishHandlerFactory.Context = actionInvoker;
            // subscriptionManager is attached to attributeProviderFactory and requestDispatcher
            // after both were constructed, because subscriptionManager is created after them.
            // Every object that needs it gets it through Attach rather than through its
            // constructor.
            attributeProviderFactory.SubscriptionManager = subscriptionManager;
            // publishHandlerFactory gets subscriptionManager after its Context and before
            // addressSpace is set on it, two lines below.
            publishHandlerFactory.SubscriptionManager = subscriptionManager;
            // requestDispatcher takes its late collaborators through the SetSubscriptionManager
            // and SetAddressSpace methods rather than through properties, and both receive the
            // instances built just above.
            requestDispatcher.SetSubscriptionManager(subscriptionManager);
            // uidGeneratorFactory gets addressSpace but not subscriptionManager. Together with
            // UidContext, ViewContext and OwnerGenerator, this completes its late wiring.
            uidGeneratorFactory.AddressSpace = addressSpace;
            // With this line attributeProviderFactory has both of its late collaborators,
            // subscriptionManager and addressSpace.
            attributeProviderFactory.AddressSpace = addressSpace;
            publishHandlerFactory.AddressSpace = addressSpace;
            requestDispatcher.SetAddressSpace(addressSpace);
            // nodeFactory is the last of the five objects that take addressSpace through a setter
            // or Set method. Its NodeBuilder was set earlier, before addressSpace existed.
            nodeFactory.AddressSpace = addressSpace;

            // activityManager is built after every late assignment above, so the addressSpace and
            // actionInvoker it receives already have their setters applied.
            ActivityManager activityManager = new ActivityManager(addressSpace, actionInvoker, logger);

            // One ActivityManager instance backs all three activity-manager properties, so
            // IActivityManager, ISubscriptionActivityManager and IAdministrationActivityManager
            // callers share its state. Replacing one property later does not replace the other
            // two.
            this.ActivityManager = activityManager;
            // Publishing starts only after every object is built and wired. An exception from any
            // constructor above therefore leaves all thirteen properties at their previous values.
            this.SubscriptionActivityManager = activityManager;
            this.AdministrationActivityManager = activityManager;
            // The same unsolicitedActionHandler instance is published as both
            // UnsolicitedUiActionManager and UnsolicitedUiDeviceActionManager. The same object was
            // also passed into referenceProviderFactory and requestDispatcher, so all of these
            // paths share one handler.
            this.UnsolicitedUiActionManager = unsolicitedActionHandler;
            this.NodeRegistry = nodeRegistry;
            // AddressSpace publishes the same instance given to actionStarter, activityManager and
            // the five late-wired objects.
            this.AddressSpace = addressSpace;
            // SubscriptionManager is the InformationModelSubscriptionManager that wraps
            // deviceSubscriptionHandler. It is typed by the ISubscriptionManager alias from the
            // Framework.Core.Subscription namespace.
            this.SubscriptionManager = subscriptionManager;
            // AddressSpaceRegistration exposes the registration object that RegisterProviders has
            // already filled.
            this.AddressSpaceRegistration = addressSpaceRegistration;
            // NodeFactory is the nodeFactory, not nodeBuilder. nodeBuilder was attached to
            // nodeFactory above, so callers of NodeFactory reach nodeBuilder only through that
            // attachment.
            this.NodeFactory = nodeFactory;
            // ReferenceProviderFactory is the same instance that nodeBuilder holds.
            this.ReferenceProviderFactory = referenceProviderFactory;
            // ParameterBrowsePathBuilder publishes the builder that was constructed with the four
            // menuMappingProviders.
            this.ParameterBrowsePathBuilder = parameterBrowsePathBuilder;
            this.UnsolicitedUiDeviceActionManager = unsolicitedActionHandler;
            // AttributeProviderFactory is the attributeProviderFactory itself, the same object
            // wrapped by typeMapper and passed to nodeBuilder. Attribute lookups from
            // outside and from node building therefore go to one instance.
            this.AttributeProviderFactory = attributeProviderFactory;
        }

        /// <summary>
        /// Gets or sets the Unsolicited Device Action manager
        /// </summary>
        public IUnsolicitedUiDeviceActionManager UnsolicitedUiDeviceActionManager
        {
            // After wiring, this returns the same object as UnsolicitedUiActionManager.
            get { return this.unsolicitedDeviceActionStore; }
            // The setter replaces only this field. referenceProviderFactory, requestDispatcher and
            // UnsolicitedUiActionManager keep the handler they were given during wiring.
            set { this.unsolicitedDeviceActionStore = value; }
        }

        /// <summary>
        /// Gets or sets the addressspace
        /// </summary>
        public IAddressSpace AddressSpace
        {
            // Returns null until CreateWithoutContainer or the setter has run.
            get { return this.addressSpaceStore; }
            // A new address space assigned here does not reach nodeFactory, requestDispatcher,
            // uidGeneratorFactory, attributeProviderFactory, publishHandlerFactory, actionStarter
            // or activityManager. Each of them keeps the one set during wiring.
            set { this.addressSpaceStore = value; }
        }

        /// <summary>
        /// Gets or sets the node registry
        /// </summary>
        public INodeRegistry NodeRegistry
        {
            // Returns the registry that addressSpace and nodeBuilder also use.
            get { return this.nodeRegistryStore; }
            // Replacing it here leaves the registry inside addressSpace, nodeBuilder,
            // uiElementBuilder and both action managers unchanged.
            set { this.nodeRegistryStore = value; }
        }

        /// <summary>
        /// Gets or sets the node factory
        /// </summary>
        public INodeFactory NodeFactory
        {
            // The stored object is the concrete NodeFactory, already given its NodeBuilder and
            // AddressSpace, seen through INodeFactory.
            get { return this.nodeFactoryStore; }
            // Setting another factory does not detach nodeBuilder or addressSpace from the
            // original one.
            set { this.nodeFactoryStore = value; }
        }

        /// <summary>
        /// Gets or sets the parameter browse path builder
        /// </summary>
        public IParameterBrowsePathBuilder ParameterBrowsePathBuilder
        {
            get { return this.browsePathBuilderStore; }
            // Replacing the builder here does not change the one held by nodeFactory,
            // referenceProviderFactory, deviceActionManagerProvider, requestDispatcher or
            // attributeProviderFactory.
            set { this.browsePathBuilderStore = value; }
        }

        /// <summary>
        /// Gets or sets the reference provider factory
        /// </summary>
        public IReferenceProviderFactory ReferenceProviderFactory
        {
            get { return this.referenceProviderFactoryStore; }
            // A factory set here is not seen by nodeBuilder, which keeps the instance from wiring.
            set { this.referenceProviderFactoryStore = value; }
        }

        /// <summary>
        /// Gets or sets the subscription activity manager
        /// </summary>
        public ISubscriptionActivityManager SubscriptionActivityManager
        {
            // Returns the same ActivityManager instance as ActivityManager and
            // AdministrationActivityManager, seen through ISubscriptionActivityManager.
            get { return this.subscriptionActivityStore; }
            set { this.subscriptionActivityStore = value; }
        }

        /// <summary>
        /// Gets or sets the activity manager
        /// </summary>
        public IActivityManager ActivityManager
        {
            // Returns the ActivityManager built from addressSpace and actionInvoker at the end of
            // wiring.
            get { return this.activityManagerStore; }
            set { this.activityManagerStore = value; }
        }

        /// <summary>
        /// Gets or sets the administration activity manager
        /// </summary>
        public IAdministrationActivityManager AdministrationActivityManager
        {
            // This is the third view of the one ActivityManager.
            get { return this.administrationActivityStore; }
            set { this.administrationActivityStore = value; }
        }

        /// <summary>
        /// Gets or sets the unsolicited ui action manager.
        /// </summary>
        public IUnsolicitedUiActionManager UnsolicitedUiActionManager
        {
            get { return this.unsolicitedUiActionStore; }
            // Like the other setters, this stores the value without touching any object that
            // already holds the handler.
            set { this.unsolicitedUiActionStore = value; }
        }

        /// <summary>
        /// Gets or sets the address space registration
        /// </summary>
        public IAddressSpaceRegistration AddressSpaceRegistration
        {
            // Callers can keep registering reference and node attribute provider types through
            // this object after CreateWithoutContainer returns.
            get { return this.addressSpaceRegistrationStore; }
            set { this.addressSpaceRegistrationStore = value; }
        }

        /// <summary>
        /// Gets or sets the subscription manager
        /// </summary>
        public ISubscriptionManager SubscriptionManager
        {
            // Returns the subscription manager already attached to attributeProviderFactory,
            // publishHandlerFactory and requestDispatcher.
            get { return this.subscriptionManagerStore; }
            // A value set here is not passed to those three objects.
            set { this.subscriptionManagerStore = value; }
        }

        /// <summary>
        /// Gets or sets the attribute provider factory
        /// </summary>
        public IAttributeProviderFactory AttributeProviderFactory
        {
            // Returns the factory that typeMapper wraps and nodeBuilder holds.
            get { return this.attributeProviderFactoryStore; }
            // Setting it does not change the factory inside typeMapper or nodeBuilder.
            set { this.attributeProviderFactoryStore = value; }
        }

        /// <summary>
        /// Registers the providers
        /// </summary>
        /// <param name="registration">The address space registration</param>
        private void RegisterProviders(IAddressSpaceRegistration registration)
        {
            // RootNode is the only type bound to ObjectsReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(RootNode) },
                ProviderType = typeof(ObjectsReferenceProvider)
            });

            // ObjectsNode receives three reference providers in separate calls:
            // DeviceSetReferenceProvider here, and TemplateSetReferenceProvider2 and
            // HistoricSetReferenceProvider below.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ObjectsNode) },
                ProviderType = typeof(DeviceSetReferenceProvider)
            });

            // DeviceSetNode's only reference provider type is SystemReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DeviceSetNode) },
                ProviderType = typeof(SystemReferenceProvider)
            });

            // DeviceNode gets two providers, one call each: OnlineViewReferenceProvider here and
            // OfflineViewReferenceProvider next.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DeviceNode) },
                ProviderType = typeof(OnlineViewReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DeviceNode) },
                ProviderType = typeof(OfflineViewReferenceProvider)
            });

            // TemplateSetReferenceProvider2 is a different type from TemplateSetReferenceProvider,
            // which is registered for the workspace nodes.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ObjectsNode) },
                ProviderType = typeof(TemplateSetReferenceProvider2)
            });

            // TemplateSetNode maps only to TemplateReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TemplateSetNode) },
                ProviderType = typeof(TemplateReferenceProvider)
            });

            // TemplateNode has a single registration, CurrentViewReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TemplateNode) },
                ProviderType = typeof(CurrentViewReferenceProvider)
            });

            // CurrentViewNode, HistoricViewNode, OfflineViewNode and OnlineViewNode each get both
            // workspace reference providers, one call apiece. Offline, online and current views
            // also get UnsolicitedUiActionReferenceProvider, the current view through a later call.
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

            // This is the third and last reference provider for ObjectsNode.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ObjectsNode) },
                ProviderType = typeof(HistoricSetReferenceProvider)
            });

            // HistoricSetNode maps to HistoricReferenceProvider, and HistoricDeviceNode, next,
            // maps to HistoricViewReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(HistoricSetNode) },
                ProviderType = typeof(HistoricReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(HistoricDeviceNode) },
                ProviderType = typeof(HistoricViewReferenceProvider)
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

            // TopologyElementNode uses BlocksReferenceProvider, a different type from
            // BlockReferenceProvider, which is registered for BlockSetNode.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopologyElementNode) },
                ProviderType = typeof(BlocksReferenceProvider)
            });

            // DdTemplateSetNode has only DdTemplateReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DdTemplateSetNode) },
                ProviderType = typeof(DdTemplateReferenceProvider)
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
                ProviderType = typeof(UnsolicitedUiActionReferenceProvider)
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
                ProviderType = typeof(UnsolicitedUiActionReferenceProvider)
            });

            // A package can list several node types. Here both workspace node types share one
            // BookmarkSetReferenceProvider registration.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(BookmarkSetReferenceProvider)
            });

            // The TopLevelMenu, TopLevelFgAlias and ActionSet providers cover BlockNode as well as
            // both workspace nodes. The relation set, template set and device icon providers that
            // follow cover the workspace nodes only.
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
                ProviderType = typeof(ActionSetReferenceProvider)
            });

            // The workspace nodes get the two relation set providers here. UnitRelationSetNode and
            // RefreshRelationSetNode then get providers of their own further down.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(UnitRelationSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(RefreshRelationSetReferenceProvider)
            });

            // TemplateSetReferenceProvider, without a suffix, is registered only here.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(TemplateSetReferenceProvider)
            });

            // DeviceIconReferenceProvider and DeviceIconReferenceProvider2 are two separate types,
            // each registered for both workspace nodes.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(DeviceIconReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode) },
                ProviderType = typeof(DeviceIconReferenceProvider2)
            });

            // BookmarkSetNode maps to the unsuffixed ConfigurationReferenceProvider. The numbered
            // ConfigurationReferenceProvider types are registered for other node types.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BookmarkSetNode) },
                ProviderType = typeof(ConfigurationReferenceProvider)
            });

            // BlockNode appears with both workspace nodes in six packages, this one included, and
            // alone in two more below.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(ParameterSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(CriticalParameterSetReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EditWorkspaceNode), typeof(NonEditWorkspaceNode), typeof(BlockNode) },
                ProviderType = typeof(ResourceMenuReferenceProvider)
            });

            // UnitRelationSetNode and RefreshRelationSetNode each get one provider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnitRelationSetNode) },
                ProviderType = typeof(UnitRelationReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(RefreshRelationSetNode) },
                ProviderType = typeof(RefreshRelationReferenceProvider)
            });

            // ParameterSetNode uses DdItemReferenceProvider, not DdItemReferenceProvider2, which
            // is registered for ReferenceArrayNode.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ParameterSetNode) },
                ProviderType = typeof(DdItemReferenceProvider)
            });

            // ActionSetNode uses ActionReferenceProvider2. ActionReferenceProvider is registered
            // for the uid node group instead.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ActionSetNode) },
                ProviderType = typeof(ActionReferenceProvider2)
            });

            // TopLevelFunctionalGroupNode gets UidReferenceProvider2 alone, plus the
            // ReferenceProvider it shares with FunctionalGroupNode next. FunctionalGroupNode
            // therefore has only the second one.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFunctionalGroupNode) },
                ProviderType = typeof(UidReferenceProvider2)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFunctionalGroupNode), typeof(FunctionalGroupNode) },
                ProviderType = typeof(ReferenceProvider)
            });

            // ValueArrayNode and ListNode use ConfigurationReferenceProvider4 here, the same type that
            // menuMappingProviders also instantiates with dotNetWrapper in the constructor.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ValueArrayNode), typeof(ListNode) },
                ProviderType = typeof(ConfigurationReferenceProvider4)
            });

            // RecordNode, ReferenceArrayNode and CollectionNode map to
            // ConfigurationReferenceProvider2, DdItemReferenceProvider2 and
            // ConfigurationReferenceProvider6, the other types also built as menuMappingProviders
            // instances. Registration receives only Type objects, so it is not given those
            // instances.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(RecordNode) },
                ProviderType = typeof(ConfigurationReferenceProvider2)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ReferenceArrayNode) },
                ProviderType = typeof(DdItemReferenceProvider2)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CollectionNode) },
                ProviderType = typeof(ConfigurationReferenceProvider6)
            });

            // CriticalParameterSetNode maps to VariableAliasReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CriticalParameterSetNode) },
                ProviderType = typeof(VariableAliasReferenceProvider)
            });

            // VariableReferenceProvider is registered three times for different node sets: this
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
                ProviderType = typeof(VariableReferenceProvider)
            });

            // The uid-related sets differ by provider. ConfigurationReferenceProvider3 includes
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
                ProviderType = typeof(ConfigurationReferenceProvider3)
            });

            // SubUidReferenceProvider, ImageReferenceProvider and ActionReferenceProvider share
            // the same five uid node types, without DefaultBlockMenuUidNode or GraphNode.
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
                ProviderType = typeof(SubUidReferenceProvider)
            });

            // NodeReferenceProvider adds GraphNode to those five but not DefaultBlockMenuUidNode.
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
                ProviderType = typeof(NodeReferenceProvider)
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
                ProviderType = typeof(ImageReferenceProvider)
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
                ProviderType = typeof(ActionReferenceProvider)
            });

            // VariableReferenceProvider2 is the only uid-group provider that also covers VariableNode.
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
                ProviderType = typeof(VariableReferenceProvider2)
            });

            // This is the second VariableReferenceProvider package. VariableNode gets
            // VariableReferenceProvider here and VariableReferenceProvider2 from the package
            // above.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type>
                {
                    typeof(VariableNode),
                    typeof(UnitRelationNode),
                    typeof(RefreshRelationNode)
                },
                ProviderType = typeof(VariableReferenceProvider)
            });

            // ImageNode's only reference provider is OfflineLinkReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ImageNode) },
                ProviderType = typeof(OfflineLinkReferenceProvider)
            });

            // UserActionNode gets both GraphReferenceProvider and ConfigurationReferenceProvider5,
            // UnsolicitedUiActionNode (which presents no configuration item) the first, one call per pair.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode) },
                ProviderType = typeof(GraphReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode) },
                ProviderType = typeof(ConfigurationReferenceProvider5)
            });

            // ActionRequestReferenceProvider is the one package that lists both UserActionNode and
            // UnsolicitedUiActionNode.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode), typeof(UnsolicitedUiActionNode) },
                ProviderType = typeof(ActionRequestReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnsolicitedUiActionNode) },
                ProviderType = typeof(GraphReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CurrentViewNode) },
                ProviderType = typeof(UnsolicitedUiActionReferenceProvider)
            });

            // BlockSetNode maps to BlockReferenceProvider.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockSetNode) },
                ProviderType = typeof(BlockReferenceProvider)
            });

            // BlockNode has two packages of its own: ResourceTopologyProcessor here and
            // DefaultBlockMenuReferenceProvider below.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockNode) },
                ProviderType = typeof(ResourceTopologyProcessor)
            });

            // DefaultBlockMenuNode gets DefaultBlockMenuUidReferenceProvider. Its attribute
            // provider, LabelAttributeProvider, is registered later in this method.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DefaultBlockMenuNode) },
                ProviderType = typeof(DefaultBlockMenuUidReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockNode) },
                ProviderType = typeof(DefaultBlockMenuReferenceProvider)
            });

            // ResourceMenuNode uses the unsuffixed UidReferenceProvider. UidReferenceProvider2 is
            // for TopLevelFunctionalGroupNode.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceMenuNode) },
                ProviderType = typeof(UidReferenceProvider)
            });

            // ResourceUidNode and ResourceSubUidNode share four packages, for the image, variable,
            // axis and sub uid providers. Their attribute providers differ, one per node type, at
            // the end of this method.
            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode), typeof(ResourceSubUidNode) },
                ProviderType = typeof(ResourceImageReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode), typeof(ResourceSubUidNode) },
                ProviderType = typeof(VariableReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode), typeof(ResourceSubUidNode) },
                ProviderType = typeof(ResourceAxisReferenceProvider)
            });

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode), typeof(ResourceSubUidNode) },
                ProviderType = typeof(ResourceSubUidReferenceProvider)
            });


            // Node Attribute Providers
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BaseNode) },
                ProviderType = typeof(NodeAttributeProvider)
            });

            // AccessControlNode gets LockStatusAttributeProvider and
            // AccessControlAttributeProvider, one call each.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AccessControlNode) },
                ProviderType = typeof(LockStatusAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AccessControlNode) },
                ProviderType = typeof(AccessControlAttributeProvider)
            });

            // MappedConfigurationAttributeProvider covers both functional group node types. Only
            // FunctionalGroupNode also gets NameAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFunctionalGroupNode), typeof(FunctionalGroupNode) },
                ProviderType = typeof(MappedConfigurationAttributeProvider)
            });

            // NameAttributeProvider is registered twice: here for FunctionalGroupNode, and later
            // for the reference array, list, record, value array and variable nodes.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(FunctionalGroupNode) },
                ProviderType = typeof(NameAttributeProvider)
            });

            // AliasAttributeProvider covers both alias node types in one package.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFgAliasNode), typeof(VariableAliasNode) },
                ProviderType = typeof(AliasAttributeProvider)
            });

            // ViewMaxAttributeProvider is registered separately for RecordNode, ValueArrayNode
            // and VariableNode.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(RecordNode) },
                ProviderType = typeof(ViewMaxAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ValueArrayNode) },
                ProviderType = typeof(ViewMaxAttributeProvider)
            });

            // VariableNode is named in eighteen attribute packages in this method. Thirteen of
            // them name it alone, starting here. The others list it with ReferenceArrayNode or
            // with other node types further down.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(FactoryProtectionAttributeProvider)
            });

            // ValueAttributeProvider2 and ValueAttributeProvider3 are separate types, and both are
            // registered for VariableNode.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(ValueAttributeProvider2)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(ValidityAttributeProvider)
            });

            // This is the third ViewMaxAttributeProvider package, after RecordNode and
            // ValueArrayNode.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(ViewMaxAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(HandlingAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(VisibilityAttributeProvider)
            });

            // WriteAsOneRelationsAttributeProvider is registered by type here. The
            // writeRelationProvider built on referenceStore is handed to attributeProviderFactory
            // in the wiring.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(WriteAsOneRelationsAttributeProvider)
            });

            // CriticalParameterAttributeProvider and BulkEditAttributeProvider cover
            // ReferenceArrayNode as well as VariableNode.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode), typeof(ReferenceArrayNode) },
                ProviderType = typeof(CriticalParameterAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode), typeof(ReferenceArrayNode) },
                ProviderType = typeof(BulkEditAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(LoopWarningAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(ValueAttributeProvider3)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(PostEditActionsProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(RangeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(PreEditActionsProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode) },
                ProviderType = typeof(UnscaledValueAttributeMapping)
            });

            // UidNode, UidRequestNode and SubUidNode each get one distinct attribute provider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UidNode) },
                ProviderType = typeof(UserInterfaceAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UidRequestNode) },
                ProviderType = typeof(UiDefinitionAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(SubUidNode) },
                ProviderType = typeof(SubUidAttributeProvider)
            });

            // ImageNode has two attribute providers, LinkImageAttributeProvider and
            // ImageAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ImageNode) },
                ProviderType = typeof(LinkImageAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ImageNode) },
                ProviderType = typeof(ImageAttributeProvider)
            });

            // LinkNode's only attribute package is RefreshActionsAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(LinkNode) },
                ProviderType = typeof(RefreshActionsAttributeProvider)
            });

            // AxisNode gets three attribute providers in separate calls: LinkAttributeProvider2,
            // AttributeMappingProvider and WritableAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AxisNode) },
                ProviderType = typeof(LinkAttributeProvider2)
            });

            // PluginNode gets LinkAttributeProvider here, and ItemAttributeProvider together with
            // ReferenceArrayNode later.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(PluginNode) },
                ProviderType = typeof(LinkAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AxisNode) },
                ProviderType = typeof(AttributeMappingProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(AxisNode) },
                ProviderType = typeof(WritableAttributeProvider)
            });

            // CanDownloadAttributeProvider and ScanDeviceProgressProvider both cover the offline
            // and online view nodes. CurrentViewNode and HistoricViewNode get no attribute
            // package.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OfflineViewNode), typeof(OnlineViewNode) },
                ProviderType = typeof(CanDownloadAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(OfflineViewNode), typeof(OnlineViewNode) },
                ProviderType = typeof(ScanDeviceProgressProvider)
            });

            // BlockNode's attribute providers are ItemIdAttributeProvider and
            // BlockAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockNode) },
                ProviderType = typeof(ItemIdAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BlockNode) },
                ProviderType = typeof(BlockAttributeProvider)
            });

            // ModifiedVarListAttributeProvider is the only attribute package for the two workspace
            // nodes.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(NonEditWorkspaceNode), typeof(EditWorkspaceNode) },
                ProviderType = typeof(ModifiedVarListAttributeProvider)
            });

            // ViewMinAttributeProvider covers VariableNode and UserActionNode.
            // ViewMaxAttributeProvider, by contrast, has no UserActionNode package.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableNode), typeof(UserActionNode) },
                ProviderType = typeof(ViewMinAttributeProvider)
            });

            // DefaultBlockMenuNode uses LabelAttributeProvider, a type distinct from
            // LabelAttributeProvider2 and from the two LabelHelp types below.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DefaultBlockMenuNode) },
                ProviderType = typeof(LabelAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DefaultBlockMenuUidNode) },
                ProviderType = typeof(DefaultBlockMenuAttributeProvider)
            });

            // BookmarkNode gets BookmarkAttributeProvider2 and BookmarkAttributeProvider, one call
            // each.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BookmarkNode) },
                ProviderType = typeof(BookmarkAttributeProvider2)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BookmarkNode) },
                ProviderType = typeof(BookmarkAttributeProvider)
            });

            // Each variable subtype node from here on gets exactly one provider: arithmetic,
            // enumerated, bit enumerated, bit, index, date, time, string, boolean and byte array.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ArithmeticVariableNode) },
                ProviderType = typeof(AttributeEnumMapper)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(EnumeratedVariableNode) },
                ProviderType = typeof(EnumeratedItemMappingProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BitEnumeratedVariableNode) },
                ProviderType = typeof(BitEnumeratedItemSetAttributeProvider)
            });

            // BitVariableNode uses StandardAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BitVariableNode) },
                ProviderType = typeof(StandardAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(IndexVariableNode) },
                ProviderType = typeof(IndexedListAttributeProvider)
            });

            // DateVariableNode, StringVariableNode and BooleanVariableNode all use
            // FormatAttributeProvider. TimeVariableNode has its own VariableRangeAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DateVariableNode) },
                ProviderType = typeof(FormatAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TimeVariableNode) },
                ProviderType = typeof(VariableRangeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(StringVariableNode) },
                ProviderType = typeof(FormatAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BooleanVariableNode) },
                ProviderType = typeof(FormatAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ByteArrayVariableNode) },
                ProviderType = typeof(VariableAttributeProvider)
            });

            // DdTemplateNode's only attribute provider is DdInformationAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(DdTemplateNode) },
                ProviderType = typeof(DdInformationAttributeProvider)
            });

            // ItemAttributeProvider covers ReferenceArrayNode and PluginNode.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ReferenceArrayNode), typeof(PluginNode) },
                ProviderType = typeof(ItemAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ReferenceArrayNode), typeof(ListNode), typeof(RecordNode), typeof(ValueArrayNode), typeof(VariableNode) },
                ProviderType = typeof(NameAttributeProvider)
            });

            // ChildPrefixAttributeMapping covers the four container node types.
            // ReferenceIdentifierAttributeProvider, next, covers the same four plus VariableNode.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CollectionNode), typeof(RecordNode), typeof(ListNode), typeof(ValueArrayNode) },
                ProviderType = typeof(ChildPrefixAttributeMapping)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CollectionNode), typeof(RecordNode), typeof(ListNode), typeof(ValueArrayNode), typeof(VariableNode) },
                ProviderType = typeof(ReferenceIdentifierAttributeProvider)
            });

            // The label providers are split by node pair: LabelHelpAttributeProvider2 for
            // CollectionNode and RecordNode, and LabelAttributeProvider2 for ListNode and
            // ValueArrayNode.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(CollectionNode), typeof(RecordNode) },
                ProviderType = typeof(LabelHelpAttributeProvider2)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ListNode), typeof(ValueArrayNode) },
                ProviderType = typeof(LabelAttributeProvider2)
            });

            // UserActionNode gets ActionTypeAttributeProvider and LabelHelpAttributeProvider here,
            // besides ViewMinAttributeProvider earlier.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode) },
                ProviderType = typeof(ActionTypeAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UserActionNode) },
                ProviderType = typeof(LabelHelpAttributeProvider)
            });

            // Both relation node types share the dependent and dominant parameter providers, one
            // package each.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnitRelationNode), typeof(RefreshRelationNode) },
                ProviderType = typeof(RelationDependentParametersProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(UnitRelationNode), typeof(RefreshRelationNode) },
                ProviderType = typeof(RelationDominantParametersProvider)
            });

            // GraphNode's only attribute provider is GraphAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(GraphNode) },
                ProviderType = typeof(GraphAttributeProvider)
            });

            // ResourceImageNode has ResourceImageAttributeProvider alone.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceImageNode) },
                ProviderType = typeof(ResourceImageAttributeProvider)
            });

            // ResourceAxisNode gets four providers: DefaultResourceAxisAttributeProvider,
            // MinimumValueProvider, MaximumValueProvider and ResourceAxisUnitsAttributeProvider.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceAxisNode) },
                ProviderType = typeof(DefaultResourceAxisAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceAxisNode) },
                ProviderType = typeof(MinimumValueProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceAxisNode) },
                ProviderType = typeof(MaximumValueProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceAxisNode) },
                ProviderType = typeof(ResourceAxisUnitsAttributeProvider)
            });

            // ResourceUidNode and ResourceSubUidNode part ways here: ResourceFileAttributeProvider
            // goes to the first, and ResourceFileSubscriptionAttributeProvider goes to the second
            // in the last call.
            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceUidNode) },
                ProviderType = typeof(ResourceFileAttributeProvider)
            });

            registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(ResourceSubUidNode) },
                ProviderType = typeof(ResourceFileSubscriptionAttributeProvider)
            });
        }
    }
}

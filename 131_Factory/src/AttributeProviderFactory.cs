using System;
using System.Collections.Generic;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Aliasing;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using NameAttributeProvider = Velledex.CCS.InformationModel.Fdi.Attributes.NameAttributeProvider;

public class AttributeProviderFactory : IAttributeProviderFactory
{
    #region Private Properties
    private readonly IPublishHandlerFactory _publishHandlerFactory;
    private readonly ILogger _logger;
    /// <summary>
    /// Maps each provider type to the recipe that builds it. Recipes get the subscription manager,
    /// address space, publish handler factory and logger as arguments at creation time. Every other
    /// service comes from constructor parameters that the lambdas capture, so those objects are
    /// fixed for the life of this factory.
    /// </summary>
    private readonly Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider>> _typeFactoryMappings;
    #endregion

    #region Public Properties
    /// <summary>
    /// Settable after construction and read on each CreateAttributeProviders call. Providers
    /// created before and after a change hold different managers.
    /// </summary>
    public ISubscriptionManager SubscriptionManager { get; set; }
    public IAddressSpace AddressSpace { get; set; }
    #endregion

    /// <summary>
    /// Registers one recipe per built-in provider type. Most constructor parameters are not stored
    /// in fields and only reach providers through the closures below. Each type may appear only
    /// once: a second Add with the same key throws ArgumentException and construction fails.
    /// </summary>
    public AttributeProviderFactory(
        ProviderConfig providerConfig,
        IPublishHandlerFactory handlerFactory,
        PublishConfig publishConfig,
        ParameterPathConfig parameterPathConfig,
        IParameterBrowsePathBuilder fullyQualifiedNameExtractor,
        ILogger factoryLogger,
        AliasConfig aliasConfig,
        ContextConfig contextConfig,
        DeviceConfig deviceConfig,
        IReferenceStore dataSource,
        LookupConfig lookupConfig,
        ServiceConfig serviceConfig,
        IValidityRule validityRule,
        IConversionSupport deviceRegistry,
        AddressConfig addressConfig,
        IResourceFileService resourceFileService,
        ResourceConfig resourceConfig,
        SchemaConfig schemaConfig,
        BulkTransferTracker editSession,
        IBulkEditDataSourceAccess bulkEditDataSourceAccess,
        IPackageService packageService,
        IDeviceInformationService deviceInformationService)
    {
        _typeFactoryMappings = new Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider>>();

        // These two are stored in fields and passed into every recipe as arguments, not captured
        // like the other services.
        _publishHandlerFactory = handlerFactory;
        _logger = factoryLogger;

        // Each lambda names its parameters subscriptionManager, addressSpace,
        // publishHandlerFactory and logger. Inside a recipe these mean the per-call arguments,
        // which come from the properties and fields, not the constructor parameters of the same
        // role.
        _typeFactoryMappings.Add(typeof(PublishLoggingProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PublishLoggingProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(LoggerProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LoggerProvider(logger);
        });

        _typeFactoryMappings.Add(typeof(AliasAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new AliasAttributeProvider();
        });

        _typeFactoryMappings.Add(typeof(PublishProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PublishProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(PublishHandlerProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PublishHandlerProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(AddressSpaceProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new AddressSpaceProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ValidatedProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ValidatedProvider(logger);
        });

        _typeFactoryMappings.Add(typeof(PublishOnlyProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PublishOnlyProvider(publishHandlerFactory);
        });

        _typeFactoryMappings.Add(typeof(DeviceInfoProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new DeviceInfoProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(SubscriptionProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new SubscriptionProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ParameterProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ParameterProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(SubscriptionManagerProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // The per-call subscriptionManager argument is passed here, so this provider gets
            // whatever SubscriptionManager holds when CreateAttributeProviders runs.
            return new SubscriptionManagerProvider(publishHandlerFactory, logger, subscriptionManager);
        });

        _typeFactoryMappings.Add(typeof(ContextProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ContextProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(PlainProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PlainProvider();
        });

        _typeFactoryMappings.Add(typeof(ExtendedProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ExtendedProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ResourceProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // editSession is captured from the constructor. This provider, BulkEditProvider and
            // ConfigProvider all receive the same EditSession object.
            return new ResourceProvider(publishHandlerFactory, logger, editSession);
        });

        _typeFactoryMappings.Add(typeof(BulkEditProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new BulkEditProvider(editSession, bulkEditDataSourceAccess, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(DeviceValidityProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // aliasConfig and deviceConfig are captured constructor values. subscriptionManager is
            // the per-call property value.
            return new DeviceValidityProvider(aliasConfig, publishHandlerFactory, deviceConfig, subscriptionManager, logger);
        });

        _typeFactoryMappings.Add(typeof(ReferenceProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ReferenceProvider(publishHandlerFactory);
        });

        _typeFactoryMappings.Add(typeof(BrowsePathProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new BrowsePathProvider(publishHandlerFactory);
        });

        _typeFactoryMappings.Add(typeof(ServiceProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ServiceProvider(publishHandlerFactory);
        });

        // NameAttributeProvider here is the alias declared in the using directives for the
        // Fdi.Attributes type, so this key is that type and not any other class of the same short
        // name.
        _typeFactoryMappings.Add(typeof(NameAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new NameAttributeProvider();
        });

        _typeFactoryMappings.Add(typeof(FileResourceProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // dataSource is captured once. This provider, the package providers, the option
            // providers and ValidationProvider all share the same DataSource object.
            return new FileResourceProvider(publishHandlerFactory, dataSource, logger);
        });

        _typeFactoryMappings.Add(typeof(PackageProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PackageProvider(publishHandlerFactory, dataSource, logger);
        });

        _typeFactoryMappings.Add(typeof(PackageServiceProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PackageServiceProvider(publishHandlerFactory, dataSource, logger);
        });

        _typeFactoryMappings.Add(typeof(DeviceInformationProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // Mixes captured configuration and services (contextConfig, deviceConfig,
            // deviceInformationService) with the per-call publish handler factory, logger and
            // subscription manager.
            return new DeviceInformationProvider(contextConfig, deviceConfig, publishHandlerFactory, logger, subscriptionManager, deviceInformationService);
        });

        _typeFactoryMappings.Add(typeof(ValueProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ValueProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ValueLookupProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ValueLookupProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(BrowseProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new BrowseProvider(publishConfig, deviceConfig, publishHandlerFactory, logger, subscriptionManager);
        });

        _typeFactoryMappings.Add(typeof(SubscriptionContextProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // providerConfig is captured here. Its only use in this file is this recipe.
            return new SubscriptionContextProvider(providerConfig, publishHandlerFactory, deviceConfig, subscriptionManager, logger);
        });

        _typeFactoryMappings.Add(typeof(AddressProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new AddressProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(TypeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new TypeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ListProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // Only the captured parameterPathConfig is passed, so this provider does not depend on
            // the properties or the logger.
            return new ListProvider(parameterPathConfig);
        });

        _typeFactoryMappings.Add(typeof(ConfigProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // fullyQualifiedNameExtractor is the IParameterBrowsePathBuilder passed to the
            // constructor.
            return new ConfigProvider(fullyQualifiedNameExtractor, publishHandlerFactory, editSession, logger);
        });

        _typeFactoryMappings.Add(typeof(NodeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new NodeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(NodeValueProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new NodeValueProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(PathProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PathProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(TreeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new TreeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(StateProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new StateProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(EventProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new EventProvider(lookupConfig, deviceConfig, publishHandlerFactory, logger, subscriptionManager);
        });

        _typeFactoryMappings.Add(typeof(CommandProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new CommandProvider(lookupConfig, logger);
        });

        _typeFactoryMappings.Add(typeof(EmptyProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new EmptyProvider();
        });

        _typeFactoryMappings.Add(typeof(HandleProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new HandleProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ChannelProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ChannelProvider();
        });

        _typeFactoryMappings.Add(typeof(MethodProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new MethodProvider(serviceConfig, subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(OptionProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // OptionProvider and NamedOptionProvider take the same three captured and per-call
            // arguments in the same order.
            return new OptionProvider(dataSource, publishHandlerFactory, addressConfig);
        });

        _typeFactoryMappings.Add(typeof(NamedOptionProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new NamedOptionProvider(dataSource, publishHandlerFactory, addressConfig);
        });

        _typeFactoryMappings.Add(typeof(MessageProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new MessageProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(LoggingProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LoggingProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ConfigValueProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ConfigValueProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(LocaleProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LocaleProvider();
        });

        _typeFactoryMappings.Add(typeof(ValidationProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // Takes the captured validityRule, addressConfig and dataSource together with the
            // per-call logger, subscription manager and publish handler factory.
            return new ValidationProvider(addressConfig, dataSource, validityRule, logger, subscriptionManager, publishHandlerFactory);
        });

        _typeFactoryMappings.Add(typeof(DescriptorProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new DescriptorProvider(deviceRegistry);
        });

        _typeFactoryMappings.Add(typeof(SchemaProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new SchemaProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ScopeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ScopeProvider(resourceFileService);
        });

        _typeFactoryMappings.Add(typeof(AccessProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new AccessProvider(resourceConfig, deviceConfig, subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(LookupProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LookupProvider(deviceConfig, schemaConfig, subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ModelProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ModelProvider();
        });

        _typeFactoryMappings.Add(typeof(ReaderProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ReaderProvider(subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(WriterProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new WriterProvider(subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(CacheProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new CacheProvider(subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(DiagnosticProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new DiagnosticProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(MetricProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new MetricProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(FormatProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new FormatProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ParserProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ParserProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(RegistryProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new RegistryProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(SettingsProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // packageService is captured. This recipe is the only one in this file that uses it.
            return new SettingsProvider(packageService);
        });
    }

    #region IAttributeProviderFactory Implemetation

    /// <summary>
    /// Builds one new instance per requested type, in the order given, so a type listed twice
    /// yields two separate providers and an empty sequence yields an empty list. The list is filled
    /// eagerly: if any type is unknown or its recipe throws, the call throws and none of the
    /// providers built so far are returned. A null sequence throws when enumerated.
    /// </summary>
    public IEnumerable<IAttributeProvider> CreateAttributeProviders(IEnumerable<Type> attributeProviderTypes)
    {
        // A new list is built on every call, so callers never share an instance through this
        // factory.
        var attributeProviders = new List<IAttributeProvider>();

        foreach (var attributeProviderType in attributeProviderTypes)
        {
            // The indexer throws KeyNotFoundException for a type that was never registered, and
            // ArgumentNullException for a null element. SubscriptionManager and AddressSpace are
            // read here on every call, not in the constructor, so they must be set before the
            // first call that needs them. Recipes such as the one for SubscriptionManagerProvider
            // receive null if the property is still unset.
            var attributeProvider = _typeFactoryMappings[attributeProviderType](SubscriptionManager,
                AddressSpace, _publishHandlerFactory, _logger);
            attributeProviders.Add(attributeProvider);
        }

        return attributeProviders;
    }

    /// <summary>
    /// Adds a recipe for a further provider type. Dictionary.Add throws ArgumentException if the
    /// type is already registered, including any type registered in the constructor, so an existing
    /// recipe cannot be replaced through this method. The dictionary is not synchronized, so
    /// registering while another thread creates providers is not supported.
    /// </summary>
    public void RegisterAttributeProvider(Type attributeProviderType, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider> factoryMethod)
    {
        // The key is only a lookup key. Nothing checks that factoryMethod returns an instance of
        // attributeProviderType.
        _typeFactoryMappings.Add(attributeProviderType, factoryMethod);
    }
    #endregion
}

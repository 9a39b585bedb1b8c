/*
 * Builds attribute provider objects on demand from a table that maps each provider type to a
 * recipe delegate. The constructor takes every service a recipe might need, stores the publish
 * handler factory and logger, and fills the table; each recipe keeps hold of the services it uses.
 * CreateAttributeProviders looks each requested type up in that table and runs its recipe. It
 * passes the current SubscriptionManager and AddressSpace property values plus the stored handler
 * factory and logger. RegisterAttributeProvider adds more recipes to the same table, so it must
 * run before any call that asks for those types.
 */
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
using Velledex.CCS.InformationModel.Fdi.BulkEdit;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using NameAttributeProvider = Velledex.CCS.InformationModel.Fdi.Attributes.NameAttributeProvider;

/// <summary>
/// Creates a fresh provider for each request; instances are never cached or shared between calls.
/// </summary>
public class AttributeProviderFactory : IAttributeProviderFactory
{
    #region Private Properties
    /// <summary>
    /// Stored only so that CreateAttributeProviders can pass it to every recipe as the
    /// publishHandlerFactory argument. Recipes use that argument, not the constructor's
    /// handlerFactory, but both refer to the same object.
    /// </summary>
    private readonly IPublishHandlerFactory _publishHandlerFactory;
    /// <summary>
    /// Passed to every recipe as the logger argument. Recipes that do not take a logger simply
    /// ignore it.
    /// </summary>
    private readonly ILogger _logger;
    /// <summary>
    /// Table keyed by the exact provider Type. A derived type or an interface does not match its
    /// base type's entry, and each key can hold only one recipe. The delegate's four inputs are
    /// always supplied by CreateAttributeProviders in the same order: subscription manager, address
    /// space, publish handler factory, logger.
    /// </summary>
    private readonly Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider>> _typeFactoryMappings;
    #endregion

    #region Public Properties
    /// <summary>
    /// Read on every CreateAttributeProviders call. Changing it affects only providers created
    /// afterwards, because the factory does not pass the new value to providers it has already
    /// built.
    /// </summary>
    public ISubscriptionManager SubscriptionManager { get; set; }
    /// <summary>
    /// Read and passed to every recipe on each CreateAttributeProviders call, including recipes
    /// added through RegisterAttributeProvider. It must be set before those calls.
    /// </summary>
    public IAddressSpace AddressSpace { get; set; }
    #endregion

    /// <summary>
    /// Every dependency is collected here once and captured by the recipe lambdas below. A service
    /// given here is therefore the same object in every provider built from it, for the whole life
    /// of this factory.
    /// </summary>
    public AttributeProviderFactory(
        IMenuStyleWriterFactory menuStyleWriterFactory,
        IPublishHandlerFactory handlerFactory,
        IReferenceResolver referenceResolver,
        IWriteRelationProvider writeRelationProvider,
        IParameterBrowsePathBuilder parameterBrowsePathBuilder,
        ILogger factoryLogger,
        IElementWriter elementWriter,
        IDdElementWriterFactory ddElementWriterFactory,
        IUiElementBuilder uiElementBuilder,
        IReferenceStore referenceStore,
        IElementWriterProvider elementWriterProvider,
        IProtocolResolver protocolResolver,
        IValidityRule validityRule,
        IUidAttributeWriter uidAttributeWriter,
        IReferenceFilter referenceFilter,
        IResourceFileService resourceFileService,
        ValueResolver valueResolver,
        IStateWriterLookup stateWriterLookup,
        ISystemReferenceService systemReferenceService,
        IBulkEditDataSourceAccess bulkEditDataSourceAccess,
        IPackageService packageService,
        IDeviceInformationService deviceInformationService)
    {
        // Created before any Add call; each Add below uses a distinct key, and a repeated key
        // would make Dictionary.Add throw ArgumentException during construction.
        _typeFactoryMappings = new Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider>>();

        // Assigned to a field rather than captured, so the lookup in CreateAttributeProviders can
        // supply it as a delegate argument to both built-in and externally registered recipes.
        _publishHandlerFactory = handlerFactory;
        _logger = factoryLogger;

        // Each built-in recipe constructs exactly the type it is keyed by and ignores the lambda
        // parameters its constructor does not need.
        _typeFactoryMappings.Add(typeof(AttributeMappingProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new AttributeMappingProvider(publishHandlerFactory, logger);
        });

        // Only the per-call logger is forwarded here.
        _typeFactoryMappings.Add(typeof(ActionTypeAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ActionTypeAttributeProvider(logger);
        });

        // Takes no arguments, so every requested AliasAttributeProvider is independent of the
        // factory's properties and services.
        _typeFactoryMappings.Add(typeof(AliasAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new AliasAttributeProvider();
        });

        // Like most recipes here, it gets just the per-call publish handler factory and logger.
        // Those two come from the stored fields, so the result does not depend on
        // SubscriptionManager or AddressSpace.
        _typeFactoryMappings.Add(typeof(BitEnumeratedItemSetAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new BitEnumeratedItemSetAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(CanDownloadAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new CanDownloadAttributeProvider(publishHandlerFactory, logger);
        });

        // Registered under its own type even though its name does not end in Provider; a request
        // must use typeof(AttributeEnumMapper) exactly.
        _typeFactoryMappings.Add(typeof(AttributeEnumMapper), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new AttributeEnumMapper(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(CriticalParameterAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new CriticalParameterAttributeProvider(logger);
        });

        // Gets the publish handler factory but no logger.
        _typeFactoryMappings.Add(typeof(AccessControlAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new AccessControlAttributeProvider(publishHandlerFactory);
        });

        _typeFactoryMappings.Add(typeof(ScanDeviceProgressProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ScanDeviceProgressProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(VisibilityAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new VisibilityAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ValidityAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ValidityAttributeProvider(publishHandlerFactory, logger);
        });

        // Unlike the other publish-handler-and-logger recipes, this one also receives the per-call
        // subscription manager as a third argument. A null SubscriptionManager reaches it
        // unchanged.
        _typeFactoryMappings.Add(typeof(LinkImageAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LinkImageAttributeProvider(publishHandlerFactory, logger, subscriptionManager);
        });

        // Keyed by its mapping type name; the lookup is exact, so callers must request
        // typeof(ChildPrefixAttributeMapping).
        _typeFactoryMappings.Add(typeof(ChildPrefixAttributeMapping), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ChildPrefixAttributeMapping(publishHandlerFactory, logger);
        });

        // Parameterless construction; none of the factory state reaches this provider.
        _typeFactoryMappings.Add(typeof(NodeAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new NodeAttributeProvider();
        });

        _typeFactoryMappings.Add(typeof(EnumeratedItemMappingProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new EnumeratedItemMappingProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ValueAttributeProvider2), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // systemReferenceService is captured from the constructor. This provider, BulkEditAttributeProvider and
            // ModifiedVarListAttributeProvider all receive the same systemReferenceService object.
            return new ValueAttributeProvider2(publishHandlerFactory, logger, systemReferenceService);
        });

        // Takes the captured bulkEditDataSourceAccess together with systemReferenceService, ahead
        // of the per-call arguments in its constructor order.
        _typeFactoryMappings.Add(typeof(BulkEditAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new BulkEditAttributeProvider(systemReferenceService, bulkEditDataSourceAccess, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(LinkAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // elementWriter and uiElementBuilder are captured constructor values. subscriptionManager is
            // the per-call property value.
            return new LinkAttributeProvider(elementWriter, publishHandlerFactory, uiElementBuilder, subscriptionManager, logger);
        });

        // This recipe and the two after it pass only the publish handler factory.
        _typeFactoryMappings.Add(typeof(LockStatusAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LockStatusAttributeProvider(publishHandlerFactory);
        });

        _typeFactoryMappings.Add(typeof(FactoryProtectionAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new FactoryProtectionAttributeProvider(publishHandlerFactory);
        });

        _typeFactoryMappings.Add(typeof(LoopWarningAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LoopWarningAttributeProvider(publishHandlerFactory);
        });

        // The key here is the aliased Fdi.Attributes type from the using alias at the top. A
        // request for a different type with the same simple name would not find this entry.
        _typeFactoryMappings.Add(typeof(NameAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new NameAttributeProvider();
        });

        _typeFactoryMappings.Add(typeof(PreEditActionsProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // referenceStore is captured once. This provider, the post-edit and refresh action providers, the relation
            // providers and GraphAttributeProvider all share the same referenceStore object.
            return new PreEditActionsProvider(publishHandlerFactory, referenceStore, logger);
        });

        // Built like PreEditActionsProvider, with the same argument order: handler factory,
        // captured referenceStore, logger.
        _typeFactoryMappings.Add(typeof(PostEditActionsProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new PostEditActionsProvider(publishHandlerFactory, referenceStore, logger);
        });

        _typeFactoryMappings.Add(typeof(RefreshActionsAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new RefreshActionsAttributeProvider(publishHandlerFactory, referenceStore, logger);
        });

        _typeFactoryMappings.Add(typeof(SubUidAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // Mixes captured services (ddElementWriterFactory, uiElementBuilder,
            // deviceInformationService) with the per-call publish handler factory, logger and
            // subscription manager.
            return new SubUidAttributeProvider(ddElementWriterFactory, uiElementBuilder, publishHandlerFactory, logger, subscriptionManager, deviceInformationService);
        });

        // Unlike ValueAttributeProvider2, this variant gets no systemReferenceService, only the
        // handler factory and logger.
        _typeFactoryMappings.Add(typeof(ValueAttributeProvider3), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ValueAttributeProvider3(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(UnscaledValueAttributeMapping), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new UnscaledValueAttributeMapping(publishHandlerFactory, logger);
        });

        // referenceResolver is captured here, and this recipe is its only use in the file. The
        // subscription manager is taken from the property at call time.
        _typeFactoryMappings.Add(typeof(UserInterfaceAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new UserInterfaceAttributeProvider(referenceResolver, uiElementBuilder, publishHandlerFactory, logger, subscriptionManager);
        });

        _typeFactoryMappings.Add(typeof(LinkAttributeProvider2), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // menuStyleWriterFactory is captured here. Its only use in this file is this recipe.
            return new LinkAttributeProvider2(menuStyleWriterFactory, publishHandlerFactory, uiElementBuilder, subscriptionManager, logger);
        });

        // Plain handler-factory-and-logger recipe. VariableRangeAttributeProvider, the view min
        // and max providers and FormatAttributeProvider follow the same pattern.
        _typeFactoryMappings.Add(typeof(RangeAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new RangeAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(VariableAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new VariableAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(WriteAsOneRelationsAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // Only the captured writeRelationProvider is passed, so this provider does not depend on
            // the properties or the logger.
            return new WriteAsOneRelationsAttributeProvider(writeRelationProvider);
        });

        _typeFactoryMappings.Add(typeof(ModifiedVarListAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // parameterBrowsePathBuilder is the IParameterBrowsePathBuilder passed to the
            // constructor.
            return new ModifiedVarListAttributeProvider(parameterBrowsePathBuilder, publishHandlerFactory, systemReferenceService, logger);
        });

        // The recipes for this provider and the next four differ only in the type constructed.
        _typeFactoryMappings.Add(typeof(HandlingAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new HandlingAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ImageAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ImageAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(IndexedListAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new IndexedListAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ItemAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ItemAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ItemIdAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ItemIdAttributeProvider(publishHandlerFactory, logger);
        });

        // elementWriterProvider is captured once and shared with BookmarkAttributeProvider2 below.
        _typeFactoryMappings.Add(typeof(UiDefinitionAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new UiDefinitionAttributeProvider(elementWriterProvider, uiElementBuilder, publishHandlerFactory, logger, subscriptionManager);
        });

        // Gets the captured elementWriterProvider and the per-call logger, but no publish handler
        // factory.
        _typeFactoryMappings.Add(typeof(BookmarkAttributeProvider2), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new BookmarkAttributeProvider2(elementWriterProvider, logger);
        });

        // Parameterless. BlockAttributeProvider and LabelAttributeProvider get nothing from the
        // factory.
        _typeFactoryMappings.Add(typeof(BlockAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new BlockAttributeProvider();
        });

        // Separate entry from LabelAttributeProvider: the two types are distinct keys, and this
        // one takes the handler factory and logger while the other takes nothing.
        _typeFactoryMappings.Add(typeof(LabelAttributeProvider2), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LabelAttributeProvider2(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(LabelAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LabelAttributeProvider();
        });

        // protocolResolver is captured here; this is its only use in the file. It is followed by
        // the per-call subscription manager.
        _typeFactoryMappings.Add(typeof(DefaultBlockMenuAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new DefaultBlockMenuAttributeProvider(protocolResolver, subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(RelationDependentParametersProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // RelationDependentParametersProvider and RelationDominantParametersProvider take the same three captured and per-call
            // arguments in the same order.
            return new RelationDependentParametersProvider(referenceStore, publishHandlerFactory, referenceFilter);
        });

        // Shares the captured referenceStore and referenceFilter objects with
        // RelationDependentParametersProvider and GraphAttributeProvider.
        _typeFactoryMappings.Add(typeof(RelationDominantParametersProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new RelationDominantParametersProvider(referenceStore, publishHandlerFactory, referenceFilter);
        });

        _typeFactoryMappings.Add(typeof(LabelHelpAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LabelHelpAttributeProvider(publishHandlerFactory, logger);
        });

        // Distinct key from LabelHelpAttributeProvider, although both recipes pass the same two
        // arguments.
        _typeFactoryMappings.Add(typeof(LabelHelpAttributeProvider2), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new LabelHelpAttributeProvider2(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(MappedConfigurationAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new MappedConfigurationAttributeProvider(publishHandlerFactory, logger);
        });

        // Parameterless, like the other recipes that take no services.
        _typeFactoryMappings.Add(typeof(ReferenceIdentifierAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ReferenceIdentifierAttributeProvider();
        });

        _typeFactoryMappings.Add(typeof(GraphAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            // Takes the captured validityRule, referenceFilter and referenceStore together with the
            // per-call logger, subscription manager and publish handler factory.
            return new GraphAttributeProvider(referenceFilter, referenceStore, validityRule, logger, subscriptionManager, publishHandlerFactory);
        });

        // Unlike BookmarkAttributeProvider2, this gets only the captured uidAttributeWriter and no
        // per-call arguments.
        _typeFactoryMappings.Add(typeof(BookmarkAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new BookmarkAttributeProvider(uidAttributeWriter);
        });

        _typeFactoryMappings.Add(typeof(StandardAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new StandardAttributeProvider(publishHandlerFactory, logger);
        });

        // Only the captured resourceFileService is passed in.
        _typeFactoryMappings.Add(typeof(ResourceImageAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ResourceImageAttributeProvider(resourceFileService);
        });

        // Combines the captured valueResolver and uiElementBuilder with the per-call subscription
        // manager, handler factory and logger, in that constructor order.
        _typeFactoryMappings.Add(typeof(ResourceFileAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ResourceFileAttributeProvider(valueResolver, uiElementBuilder, subscriptionManager, publishHandlerFactory, logger);
        });

        // stateWriterLookup is captured here and used by no other recipe in this file.
        _typeFactoryMappings.Add(typeof(ResourceFileSubscriptionAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ResourceFileSubscriptionAttributeProvider(uiElementBuilder, stateWriterLookup, subscriptionManager, publishHandlerFactory, logger);
        });

        // Parameterless.
        _typeFactoryMappings.Add(typeof(DefaultResourceAxisAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new DefaultResourceAxisAttributeProvider();
        });

        // The minimum and maximum value recipes, and the units recipe after them, put the
        // subscription manager first in their argument order.
        _typeFactoryMappings.Add(typeof(MaximumValueProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new MaximumValueProvider(subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(MinimumValueProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new MinimumValueProvider(subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ResourceAxisUnitsAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ResourceAxisUnitsAttributeProvider(subscriptionManager, publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(VariableRangeAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new VariableRangeAttributeProvider(publishHandlerFactory, logger);
        });

        // Same argument pattern as ViewMinAttributeProvider below.
        _typeFactoryMappings.Add(typeof(ViewMaxAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ViewMaxAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(FormatAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new FormatAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(ViewMinAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new ViewMinAttributeProvider(publishHandlerFactory, logger);
        });

        _typeFactoryMappings.Add(typeof(WritableAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new WritableAttributeProvider(publishHandlerFactory, logger);
        });

        // packageService is captured only for this last built-in recipe.
        _typeFactoryMappings.Add(typeof(DdInformationAttributeProvider), (subscriptionManager, addressSpace, publishHandlerFactory, logger) =>
        {
            return new DdInformationAttributeProvider(packageService);
        });
    }

    #region IAttributeProviderFactory Implemetation

    /// <summary>
    /// Returns providers in the same order as the requested types, one new instance per element.
    /// Requesting [LabelAttributeProvider, RangeAttributeProvider, LabelAttributeProvider] yields
    /// three objects: a parameterless label provider, a range provider built with
    /// _publishHandlerFactory and _logger, and a second label provider separate from the first. An
    /// empty sequence yields an empty list.
    /// </summary>
    public IEnumerable<IAttributeProvider> CreateAttributeProviders(IEnumerable<Type> attributeProviderTypes)
    {
        // The list is returned only if the whole loop finishes. If any lookup or recipe throws,
        // the exception propagates and the providers built so far are dropped.
        var attributeProviders = new List<IAttributeProvider>();

        // The input is enumerated once. A null sequence throws here before any provider is built.
        foreach (var attributeProviderType in attributeProviderTypes)
        {
            // The indexer throws KeyNotFoundException for a type that was never registered, and
            // ArgumentNullException for a null element. SubscriptionManager and AddressSpace are
            // read here on every call, not in the constructor, so they must be set before the
            // first call that needs them. Recipes such as the one for LinkImageAttributeProvider
            // receive null if the property is still unset.
            var attributeProvider = _typeFactoryMappings[attributeProviderType](SubscriptionManager,
                AddressSpace, _publishHandlerFactory, _logger);
            // Duplicates are not collapsed: each request adds its own provider.
            attributeProviders.Add(attributeProvider);
        }

        // Returned as a new List each call, so the caller owns it and it is not shared with later
        // calls.
        return attributeProviders;
    }

    /// <summary>
    /// Adds a recipe alongside the built-in ones. It is invoked with the same four arguments, in
    /// the same order, as the built-in recipes.
    /// </summary>
    public void RegisterAttributeProvider(Type attributeProviderType, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider> factoryMethod)
    {
        // Dictionary.Add throws ArgumentException if the type already has a recipe, including
        // every built-in type, so this cannot replace an existing entry. A null type throws
        // ArgumentNullException. A null factoryMethod is stored, and the failure appears only
        // later, when that type is requested.
        _typeFactoryMappings.Add(attributeProviderType, factoryMethod);
    }
    #endregion
}

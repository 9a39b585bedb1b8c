/*
 * Builds element writers on demand from a registry of constructor delegates keyed by each writer's
 * concrete type. The constructor takes every shared service once and registers one delegate per
 * writer type, each passing only the services that writer needs. Four settable properties hold
 * per-use values: address space, owner, view and context. GetElementWriter reads them at the
 * moment of the call and hands them to the chosen delegate, so callers must set the ones a writer
 * uses before asking for it. A new writer is built on each request, while all writers from one
 * factory share the same service instances.
 */
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Uid;
using Velledex.CCS.InformationModel.Framework.Core;
using System;
using System.Collections.Generic;

/// <summary>
/// Callers pick a writer by passing its concrete type, and get it back typed only as
/// IElementWriter.
/// </summary>
public class UidGeneratorFactory : IElementWriterProvider
{
    /// <summary>
    /// Service fields are set once in the constructor and read by the registered delegates each
    /// time a writer is built.
    /// </summary>
    private readonly IReferenceStore m_referenceStore;
    private readonly IValidityRule m_validityRule;
    private readonly IActionTypeReader m_actionTypeReader;
    /// <summary>
    /// Only the ReferenceXmlBuilder delegate passes this updater on.
    /// </summary>
    private readonly IElementUpdater m_elementUpdater;
    /// <summary>
    /// Passed only to the dialog, window and MenuElementRouter writers.
    /// </summary>
    private readonly IMenuStyleProvider m_menuStyleProvider;
    /// <summary>
    /// Only the VectorXmlBuilder delegate passes this filter on.
    /// </summary>
    private readonly IReferenceFilter m_referenceFilter;
    /// <summary>
    /// Only the ConstantItemXmlGenerator delegate uses this service.
    /// </summary>
    private readonly IDataSerializationService m_serializationService;
    private readonly IStatusXmlFactory m_statusXmlFactory;
    private readonly ILogger m_logSvc;
    private readonly IXmlReferenceWriter m_xmlReferenceWriter;
    private readonly IMenuStyleResolverFactory m_menuStyleResolverFactory;
    private readonly IProviderLookup m_providerLookup;
    private readonly ISubUidRules m_subUidRules;
    private readonly IDdItemTypeFilter m_itemTypeFilter;
    private readonly IReferenceValidator m_referenceValidator;
    /// <summary>
    /// Only the ValidityImageBuilder delegate passes this wrapper on.
    /// </summary>
    private readonly IDotNetWrapper dotnetwrapper;
    /// <summary>
    /// Maps each generator type to a delegate that builds a fresh instance on every call. The
    /// delegate parameters are, in order, context, view, owner and address space, which is the
    /// order GetElementWriter passes them. Each generator takes only the parts it uses and ignores
    /// the rest.
    /// </summary>
    private readonly Dictionary<Type, Func<IMenuStyleWriterFactory, IKeywordApplier, IDdElementWriterFactory, IAddressSpace, IElementWriter>> _generators;
    /// <summary>
    /// Passed as the space argument, which only ReferenceItemWriter uses among the registered
    /// writers. It stays null until AddressSpace is set.
    /// </summary>
    private IAddressSpace _addressSpace;
    /// <summary>
    /// Passed as the owner argument. Most writers that build child content take it as their first
    /// constructor argument.
    /// </summary>
    private IDdElementWriterFactory _ownerGenerator;
    /// <summary>
    /// Passed as view to the dialog, edit-display, group, menu, page, table and window writers and
    /// to ReferenceXmlBuilder.
    /// </summary>
    private IKeywordApplier _viewContext;
    /// <summary>
    /// Passed as context to the collection and menu-building writers, LinkElementBuilder and
    /// MenuElementRouter.
    /// </summary>
    private IMenuStyleWriterFactory _uidContext;

    /// <summary>
    /// Only stores services and registers delegates. No writer is created here, and the four
    /// per-use properties are left unset, so they start as null.
    /// </summary>
    public UidGeneratorFactory(
        IReferenceStore referenceStore,
        IValidityRule validityRule,
        IActionTypeReader actionTypeReader,
        IElementUpdater elementUpdater,
        IMenuStyleProvider menuStyleProvider,
        IReferenceFilter referenceFilter,
        IDataSerializationService serializationService,
        IStatusXmlFactory statusXmlFactory,
        ILogger logger,
        IXmlReferenceWriter xmlReferenceWriter,
        IMenuStyleResolverFactory menuStyleResolverFactory,
        IProviderLookup providerLookup,
        ISubUidRules subUidRules,
        IDdItemTypeFilter itemTypeFilter,
        IReferenceValidator referenceValidator,
        IDotNetWrapper dotNetWrapper,
        IUidAttributeWriter uidAttributeWriter)
    {
        // Created before the Add calls below. Dictionary.Add throws ArgumentException on a
        // repeated key, so registering a type twice would make the constructor fail.
        _generators = new Dictionary<Type, Func<IMenuStyleWriterFactory, IKeywordApplier, IDdElementWriterFactory, IAddressSpace, IElementWriter>>();
        m_referenceStore = referenceStore;
        m_validityRule = validityRule;
        m_actionTypeReader = actionTypeReader;
        m_elementUpdater = elementUpdater;
        m_menuStyleProvider = menuStyleProvider;
        m_referenceFilter = referenceFilter;
        m_serializationService = serializationService;
        m_statusXmlFactory = statusXmlFactory;
        m_logSvc = logger;
        m_xmlReferenceWriter = xmlReferenceWriter;
        m_menuStyleResolverFactory = menuStyleResolverFactory;
        m_providerLookup = providerLookup;
        m_subUidRules = subUidRules;
        m_itemTypeFilter = itemTypeFilter;
        m_referenceValidator = referenceValidator;
        dotnetwrapper = dotNetWrapper;
        // uidAttributeWriter is kept only by being captured in the delegates, not as a field. Every
        // generator built later shares the instance passed to this constructor.
        _generators.Add(typeof(ReferenceItemWriter), (context, view, owner, space) => new ReferenceItemWriter(m_referenceStore,
        space,
        m_validityRule,
        m_actionTypeReader,
        m_statusXmlFactory,
        m_logSvc,
        uidAttributeWriter));
        // ChartUidGenerator and GridUidGenerator take owner plus services but no view, context or
        // address space.
        _generators.Add(typeof(ChartUidGenerator), (context, view, owner, space) => new ChartUidGenerator(owner,
        m_providerLookup,
        m_subUidRules,
        m_referenceStore,
        m_statusXmlFactory,
        m_validityRule,
        m_itemTypeFilter,
        m_logSvc,
        uidAttributeWriter));
        // CollectionUidGenerator, MenuConverter, MenuXmlBuilder and MenuDefinitionWriter are
        // registered with the same thirteen arguments in the same order. This includes context,
        // which is taken from UidContext at call time.
        _generators.Add(typeof(CollectionUidGenerator), (context, view, owner, space) => new CollectionUidGenerator(owner,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_statusXmlFactory,
        m_validityRule,
        m_logSvc,
        m_menuStyleResolverFactory,
        m_itemTypeFilter,
        context,
        m_referenceValidator,
        uidAttributeWriter));
        _generators.Add(typeof(MenuConverter), (context, view, owner, space) => new MenuConverter(owner,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_statusXmlFactory,
        m_validityRule,
        m_logSvc,
        m_menuStyleResolverFactory,
        m_itemTypeFilter,
        context,
        m_referenceValidator,
        uidAttributeWriter));
        _generators.Add(typeof(MenuXmlBuilder), (context, view, owner, space) => new MenuXmlBuilder(owner,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_statusXmlFactory,
        m_validityRule,
        m_logSvc,
        m_menuStyleResolverFactory,
        m_itemTypeFilter,
        context,
        m_referenceValidator,
        uidAttributeWriter));
        _generators.Add(typeof(MenuDefinitionWriter), (context, view, owner, space) => new MenuDefinitionWriter(owner,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_statusXmlFactory,
        m_validityRule,
        m_logSvc,
        m_menuStyleResolverFactory,
        m_itemTypeFilter,
        context,
        m_referenceValidator,
        uidAttributeWriter));
        // Built with no arguments, so it depends on no service and on none of the per-use
        // properties.
        _generators.Add(typeof(ColumnBreakUidGenerator), (context, view, owner, space) => new ColumnBreakUidGenerator());
        _generators.Add(typeof(ValidityAttributeParser), (context, view, owner, space) => new ValidityAttributeParser(m_statusXmlFactory,
        m_validityRule,
        m_logSvc,
        m_referenceStore,
        uidAttributeWriter));
        // Needs only the serialization service; none of the per-use properties reach it.
        _generators.Add(typeof(ConstantItemXmlGenerator), (context, view, owner, space) => new ConstantItemXmlGenerator(m_serializationService));
        // DialogUidGenerator and WindowUidGenerator share one argument list: the group-style list
        // with the menu style resolver factory and provider appended.
        _generators.Add(typeof(DialogUidGenerator), (context, view, owner, space) => new DialogUidGenerator(owner,
        m_statusXmlFactory,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_validityRule,
        m_itemTypeFilter,
        m_referenceValidator,
        view,
        m_logSvc,
        uidAttributeWriter,
        m_menuStyleResolverFactory,
        m_menuStyleProvider));
        // Same services as ChartUidGenerator, with view inserted before the logger.
        _generators.Add(typeof(EditDisplayUidGenerator), (context, view, owner, space) => new EditDisplayUidGenerator(owner,
        m_providerLookup,
        m_subUidRules,
        m_referenceStore,
        m_statusXmlFactory,
        m_validityRule,
        m_itemTypeFilter,
        view,
        m_logSvc,
        uidAttributeWriter));
        _generators.Add(typeof(GraphUidGenerator), (context, view, owner, space) => new GraphUidGenerator(m_referenceStore,
        m_providerLookup,
        m_statusXmlFactory,
        m_logSvc,
        m_validityRule,
        uidAttributeWriter));
        _generators.Add(typeof(GridUidGenerator), (context, view, owner, space) => new GridUidGenerator(owner,
        m_providerLookup,
        m_subUidRules,
        m_statusXmlFactory,
        m_referenceStore,
        m_validityRule,
        m_itemTypeFilter,
        m_logSvc,
        uidAttributeWriter));
        // GroupUidGenerator, MenuUidGenerator, PageUidGenerator and TableUidGenerator take the
        // same twelve arguments in the same order, with view coming from ViewContext.
        _generators.Add(typeof(GroupUidGenerator), (context, view, owner, space) => new GroupUidGenerator(owner,
        m_statusXmlFactory,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_validityRule,
        m_itemTypeFilter,
        m_referenceValidator,
        view,
        m_logSvc,
        uidAttributeWriter));
        // The only writer given dotnetwrapper. It takes no owner, view or context.
        _generators.Add(typeof(ValidityImageBuilder), (context, view, owner, space) => new ValidityImageBuilder(m_referenceStore,
        m_xmlReferenceWriter,
        m_statusXmlFactory,
        m_validityRule,
        m_logSvc,
        dotnetwrapper,
        uidAttributeWriter));
        // Takes context and owner but neither the reference store nor uidAttributeWriter.
        _generators.Add(typeof(LinkElementBuilder), (context, view, owner, space) => new LinkElementBuilder(context,
        owner,
        m_statusXmlFactory,
        m_itemTypeFilter,
        m_logSvc));
        _generators.Add(typeof(MenuUidGenerator), (context, view, owner, space) => new MenuUidGenerator(owner,
        m_statusXmlFactory,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_validityRule,
        m_itemTypeFilter,
        m_referenceValidator,
        view,
        m_logSvc,
        uidAttributeWriter));
        // Takes context but no owner. Apart from the dialog and window writers, it is the only
        // writer given the menu style provider.
        _generators.Add(typeof(MenuElementRouter), (context, view, owner, space) => new MenuElementRouter(context,
        m_statusXmlFactory,
        m_menuStyleResolverFactory,
        m_menuStyleProvider));
        _generators.Add(typeof(PageUidGenerator), (context, view, owner, space) => new PageUidGenerator(owner,
        m_statusXmlFactory,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_validityRule,
        m_itemTypeFilter,
        m_referenceValidator,
        view,
        m_logSvc,
        uidAttributeWriter));
        // Like GraphUidGenerator, it receives only services and none of the per-use values.
        _generators.Add(typeof(ParameterUidGenerator), (context, view, owner, space) => new ParameterUidGenerator(m_referenceStore,
        m_statusXmlFactory,
        m_validityRule,
        m_xmlReferenceWriter,
        m_logSvc,
        uidAttributeWriter));
        // Like ColumnBreakUidGenerator, built with no arguments.
        _generators.Add(typeof(RowBreakUidGenerator), (context, view, owner, space) => new RowBreakUidGenerator());
        // Receives the element updater and view. Unlike most writers here, it gets no
        // uidAttributeWriter.
        _generators.Add(typeof(ReferenceXmlBuilder), (context, view, owner, space) => new ReferenceXmlBuilder(owner,
        m_providerLookup,
        m_elementUpdater,
        m_statusXmlFactory,
        m_validityRule,
        m_itemTypeFilter,
        view,
        m_logSvc,
        m_referenceStore));
        _generators.Add(typeof(TableUidGenerator), (context, view, owner, space) => new TableUidGenerator(owner,
        m_statusXmlFactory,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_validityRule,
        m_itemTypeFilter,
        m_referenceValidator,
        view,
        m_logSvc,
        uidAttributeWriter));
        // The only writer given the reference filter. It gets no uidAttributeWriter or reference
        // store.
        _generators.Add(typeof(VectorXmlBuilder), (context, view, owner, space) => new VectorXmlBuilder(owner,
        m_itemTypeFilter,
        m_statusXmlFactory,
        m_referenceFilter,
        m_logSvc));
        _generators.Add(typeof(WindowUidGenerator), (context, view, owner, space) => new WindowUidGenerator(owner,
        m_statusXmlFactory,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_validityRule,
        m_itemTypeFilter,
        m_referenceValidator,
        view,
        m_logSvc,
        uidAttributeWriter,
        m_menuStyleResolverFactory,
        m_menuStyleProvider));
        // Same as the group-style list but without view.
        _generators.Add(typeof(SubUidElementWriter), (context, view, owner, space) => new SubUidElementWriter(owner,
        m_statusXmlFactory,
        m_subUidRules,
        m_referenceStore,
        m_xmlReferenceWriter,
        m_providerLookup,
        m_validityRule,
        m_itemTypeFilter,
        m_referenceValidator,
        m_logSvc,
        uidAttributeWriter));
    }

    /// <summary>
    /// Looks up the delegate for the exact type and invokes it. An unregistered type throws
    /// KeyNotFoundException and a null type throws ArgumentNullException. A base type or interface
    /// does not match a registered writer.
    /// </summary>
    public IElementWriter GetElementWriter(Type generatorType)
    {
        // The properties are read now, not when the delegate was registered. For example, set
        // OwnerGenerator to A and request ChartUidGenerator, then set it to B and request again:
        // the first writer was built with A and the second with B. Null values are passed through
        // unchecked.
        return _generators[generatorType](UidContext,
        ViewContext,
        OwnerGenerator,
        AddressSpace);
    }

    /// <summary>
    /// A plain stored property with no checks. Setting it affects only writers requested
    /// afterwards.
    /// </summary>
    public IAddressSpace AddressSpace { get => _addressSpace;
        set => _addressSpace = value;
    }

    /// <summary>
    /// Read on every GetElementWriter call; it is null until set.
    /// </summary>
    public IDdElementWriterFactory OwnerGenerator { get => _ownerGenerator;
        set => _ownerGenerator = value;
    }

    /// <summary>
    /// Read on every GetElementWriter call; it is null until set.
    /// </summary>
    public IKeywordApplier ViewContext { get => _viewContext;
        set => _viewContext = value;
    }

    /// <summary>
    /// Supplies the context argument; it is null until set.
    /// </summary>
    public IMenuStyleWriterFactory UidContext { get => _uidContext;
        set => _uidContext = value;
    }
}

using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Uid;
using Velledex.CCS.InformationModel.Framework.Core;
using System;
using System.Collections.Generic;

/// <summary>
/// Creates the generator for a requested element type. It combines services fixed at construction
/// with four values the caller sets per request: context, view, owner and address space.
/// </summary>
public class UidGeneratorFactory : IElementWriterProvider
{
    private readonly IReferenceStore m_dataSource;
    private readonly IValidityRule m_validityRule;
    private readonly IActionTypeReader m_projectCache;
    private readonly IElementUpdater m_modelRepository;
    private readonly IMenuStyleProvider m_resourceLocator;
    private readonly IReferenceFilter m_addressConfig;
    private readonly IDataSerializationService m_serializationService;
    private readonly IStatusXmlFactory m_settingsStore;
    private readonly ILogger m_logSvc;
    private readonly IXmlReferenceWriter m_pageCatalog;
    private readonly IMenuStyleResolverFactory m_layoutCatalog;
    private readonly IProviderLookup m_symbolTable;
    private readonly ISubUidRules m_subUidRules;
    private readonly IDdItemTypeFilter m_nodeResolver;
    private readonly IReferenceValidator m_localizer;
    private readonly IDotNetWrapper dotnetwrapper;
    /// <summary>
    /// Maps each generator type to a delegate that builds a fresh instance on every call. The
    /// delegate parameters are, in order, context, view, owner and address space, which is the
    /// order GetElementWriter passes them. Each generator takes only the parts it uses and ignores
    /// the rest.
    /// </summary>
    private readonly Dictionary<Type, Func<IMenuStyleWriterFactory, IKeywordApplier, IDdElementWriterFactory, IAddressSpace, IElementWriter>> _generators;
    /// <summary>
    /// These four fields start as null. None of the setters validates its value, so null is passed
    /// through to any generator that takes it.
    /// </summary>
    private IAddressSpace _addressSpace;
    private IDdElementWriterFactory _ownerGenerator;
    private IKeywordApplier _viewContext;
    private IMenuStyleWriterFactory _uidContext;

    public UidGeneratorFactory(
        IReferenceStore dataSource,
        IValidityRule validityRule,
        IActionTypeReader projectCache,
        IElementUpdater modelRepository,
        IMenuStyleProvider resourceLocator,
        IReferenceFilter addressConfig,
        IDataSerializationService serializationService,
        IStatusXmlFactory settingsStore,
        ILogger logger,
        IXmlReferenceWriter pageCatalog,
        IMenuStyleResolverFactory layoutCatalog,
        IProviderLookup symbolTable,
        ISubUidRules subUidRules,
        IDdItemTypeFilter nodeResolver,
        IReferenceValidator localizer,
        IDotNetWrapper dotNetWrapper,
        IUidAttributeWriter deviceRegistry)
    {
        // Dictionary.Add throws ArgumentException on a duplicate key, so registering the same
        // generator type twice makes the constructor fail rather than overwrite the first entry.
        _generators = new Dictionary<Type, Func<IMenuStyleWriterFactory, IKeywordApplier, IDdElementWriterFactory, IAddressSpace, IElementWriter>>();
        m_dataSource = dataSource;
        m_validityRule = validityRule;
        m_projectCache = projectCache;
        m_modelRepository = modelRepository;
        m_resourceLocator = resourceLocator;
        m_addressConfig = addressConfig;
        m_serializationService = serializationService;
        m_settingsStore = settingsStore;
        m_logSvc = logger;
        m_pageCatalog = pageCatalog;
        m_layoutCatalog = layoutCatalog;
        m_symbolTable = symbolTable;
        m_subUidRules = subUidRules;
        m_nodeResolver = nodeResolver;
        m_localizer = localizer;
        dotnetwrapper = dotNetWrapper;
        // deviceRegistry is kept only by being captured in the delegates, not as a field. Every
        // generator built later shares the instance passed to this constructor.
        _generators.Add(typeof(ReferenceItemWriter), (context, view, owner, space) => new ReferenceItemWriter(m_dataSource,
        space,
        m_validityRule,
        m_projectCache,
        m_settingsStore,
        m_logSvc,
        deviceRegistry));
        _generators.Add(typeof(ChartUidGenerator), (context, view, owner, space) => new ChartUidGenerator(owner,
        m_symbolTable,
        m_subUidRules,
        m_dataSource,
        m_settingsStore,
        m_validityRule,
        m_nodeResolver,
        m_logSvc,
        deviceRegistry));
        _generators.Add(typeof(CollectionUidGenerator), (context, view, owner, space) => new CollectionUidGenerator(owner,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_settingsStore,
        m_validityRule,
        m_logSvc,
        m_layoutCatalog,
        m_nodeResolver,
        context,
        m_localizer,
        deviceRegistry));
        _generators.Add(typeof(MenuConverter), (context, view, owner, space) => new MenuConverter(owner,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_settingsStore,
        m_validityRule,
        m_logSvc,
        m_layoutCatalog,
        m_nodeResolver,
        context,
        m_localizer,
        deviceRegistry));
        _generators.Add(typeof(MenuXmlBuilder), (context, view, owner, space) => new MenuXmlBuilder(owner,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_settingsStore,
        m_validityRule,
        m_logSvc,
        m_layoutCatalog,
        m_nodeResolver,
        context,
        m_localizer,
        deviceRegistry));
        _generators.Add(typeof(MenuDefinitionWriter), (context, view, owner, space) => new MenuDefinitionWriter(owner,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_settingsStore,
        m_validityRule,
        m_logSvc,
        m_layoutCatalog,
        m_nodeResolver,
        context,
        m_localizer,
        deviceRegistry));
        // Has no dependencies, so every call returns a new instance that does not depend on any
        // state set on the factory.
        _generators.Add(typeof(ColumnBreakUidGenerator), (context, view, owner, space) => new ColumnBreakUidGenerator());
        _generators.Add(typeof(ValidityAttributeParser), (context, view, owner, space) => new ValidityAttributeParser(m_settingsStore,
        m_validityRule,
        m_logSvc,
        m_dataSource,
        deviceRegistry));
        _generators.Add(typeof(ConstantItemXmlGenerator), (context, view, owner, space) => new ConstantItemXmlGenerator(m_serializationService));
        // Unlike the menu, page, group and table generators, this one also receives the layout
        // catalog and resource locator. The argument order differs from generator to generator, so
        // each list must match its own constructor.
        _generators.Add(typeof(DialogUidGenerator), (context, view, owner, space) => new DialogUidGenerator(owner,
        m_settingsStore,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_validityRule,
        m_nodeResolver,
        m_localizer,
        view,
        m_logSvc,
        deviceRegistry,
        m_layoutCatalog,
        m_resourceLocator));
        _generators.Add(typeof(EditDisplayUidGenerator), (context, view, owner, space) => new EditDisplayUidGenerator(owner,
        m_symbolTable,
        m_subUidRules,
        m_dataSource,
        m_settingsStore,
        m_validityRule,
        m_nodeResolver,
        view,
        m_logSvc,
        deviceRegistry));
        _generators.Add(typeof(GraphUidGenerator), (context, view, owner, space) => new GraphUidGenerator(m_dataSource,
        m_symbolTable,
        m_settingsStore,
        m_logSvc,
        m_validityRule,
        deviceRegistry));
        _generators.Add(typeof(GridUidGenerator), (context, view, owner, space) => new GridUidGenerator(owner,
        m_symbolTable,
        m_subUidRules,
        m_settingsStore,
        m_dataSource,
        m_validityRule,
        m_nodeResolver,
        m_logSvc,
        deviceRegistry));
        _generators.Add(typeof(GroupUidGenerator), (context, view, owner, space) => new GroupUidGenerator(owner,
        m_settingsStore,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_validityRule,
        m_nodeResolver,
        m_localizer,
        view,
        m_logSvc,
        deviceRegistry));
        _generators.Add(typeof(ValidityImageBuilder), (context, view, owner, space) => new ValidityImageBuilder(m_dataSource,
        m_pageCatalog,
        m_settingsStore,
        m_validityRule,
        m_logSvc,
        dotnetwrapper,
        deviceRegistry));
        // Receives the per-call context and owner but not the view or address space.
        _generators.Add(typeof(LinkElementBuilder), (context, view, owner, space) => new LinkElementBuilder(context,
        owner,
        m_settingsStore,
        m_nodeResolver,
        m_logSvc));
        _generators.Add(typeof(MenuUidGenerator), (context, view, owner, space) => new MenuUidGenerator(owner,
        m_settingsStore,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_validityRule,
        m_nodeResolver,
        m_localizer,
        view,
        m_logSvc,
        deviceRegistry));
        // Takes the per-call context but no owner, so the OwnerGenerator setting has no effect on
        // it.
        _generators.Add(typeof(MenuElementRouter), (context, view, owner, space) => new MenuElementRouter(context,
        m_settingsStore,
        m_layoutCatalog,
        m_resourceLocator));
        _generators.Add(typeof(PageUidGenerator), (context, view, owner, space) => new PageUidGenerator(owner,
        m_settingsStore,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_validityRule,
        m_nodeResolver,
        m_localizer,
        view,
        m_logSvc,
        deviceRegistry));
        _generators.Add(typeof(ParameterUidGenerator), (context, view, owner, space) => new ParameterUidGenerator(m_dataSource,
        m_settingsStore,
        m_validityRule,
        m_pageCatalog,
        m_logSvc,
        deviceRegistry));
        // Like the column break, this builds an instance with no dependencies, and the per-call
        // values are ignored.
        _generators.Add(typeof(RowBreakUidGenerator), (context, view, owner, space) => new RowBreakUidGenerator());
        _generators.Add(typeof(ReferenceXmlBuilder), (context, view, owner, space) => new ReferenceXmlBuilder(owner,
        m_symbolTable,
        m_modelRepository,
        m_settingsStore,
        m_validityRule,
        m_nodeResolver,
        view,
        m_logSvc,
        m_dataSource));
        _generators.Add(typeof(TableUidGenerator), (context, view, owner, space) => new TableUidGenerator(owner,
        m_settingsStore,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_validityRule,
        m_nodeResolver,
        m_localizer,
        view,
        m_logSvc,
        deviceRegistry));
        // The only generator given the address configuration.
        _generators.Add(typeof(VectorXmlBuilder), (context, view, owner, space) => new VectorXmlBuilder(owner,
        m_nodeResolver,
        m_settingsStore,
        m_addressConfig,
        m_logSvc));
        _generators.Add(typeof(WindowUidGenerator), (context, view, owner, space) => new WindowUidGenerator(owner,
        m_settingsStore,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_validityRule,
        m_nodeResolver,
        m_localizer,
        view,
        m_logSvc,
        deviceRegistry,
        m_layoutCatalog,
        m_resourceLocator));
        _generators.Add(typeof(SubUidElementWriter), (context, view, owner, space) => new SubUidElementWriter(owner,
        m_settingsStore,
        m_subUidRules,
        m_dataSource,
        m_pageCatalog,
        m_symbolTable,
        m_validityRule,
        m_nodeResolver,
        m_localizer,
        m_logSvc,
        deviceRegistry));
    }

    public IElementWriter GetElementWriter(Type generatorType)
    {
        // The four properties are read at the moment of the call, so a caller must set the
        // context, view, owner and address space it needs before asking for a generator. Whatever
        // was set for an earlier call is reused unchanged. A type that was never registered makes
        // the dictionary lookup throw KeyNotFoundException, and a null type throws
        // ArgumentNullException.
        return _generators[generatorType](UidContext,
        ViewContext,
        OwnerGenerator,
        AddressSpace);
    }

    /// <summary>
    /// The setter only stores the value; no generator that already exists is updated.
    /// </summary>
    public IAddressSpace AddressSpace { get => _addressSpace;
        set => _addressSpace = value;
    }

    public IDdElementWriterFactory OwnerGenerator { get => _ownerGenerator;
        set => _ownerGenerator = value;
    }

    public IKeywordApplier ViewContext { get => _viewContext;
        set => _viewContext = value;
    }

    public IMenuStyleWriterFactory UidContext { get => _uidContext;
        set => _uidContext = value;
    }
}

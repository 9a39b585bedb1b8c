/*
 * Maps each supported record type to a delegate that builds the matching UID object from a record
 * of that type. The constructor stores its services and fills a dictionary keyed by record type.
 * CreateUidBase looks up the record's exact runtime type and runs that delegate with the given
 * model context and system id. The delegates read UidResultConverter when they run, not when they
 * are registered, so whatever converter the property holds at creation time is what each new
 * object receives.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.Serializer;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using System;
using System.Collections.Generic;

public class UidResolver : IUidBaseFactory
{
    private readonly IActivityManager activityManager;
    private readonly ISubscriptionActivityManager subscriptionsActivityManager;
    private readonly IBaseTFactory baseTFactory;
    private readonly ILogger logger;
    private readonly IStatusSerializer statusSerializer;
    private readonly IActionFactory actionFactory;
    private readonly IActionRequestCallbackFactory actionRequestCallbackFactory;
    /// <summary>
    /// Keyed by exact record type, so a record whose runtime type is a subclass of a registered
    /// type finds no entry. Each delegate takes the record, model context and system id, and some
    /// delegates ignore one or more of these.
    /// </summary>
    private readonly Dictionary<Type, Func<BaseRecord, IModelContext, SystemId, IUidBase>> creationFunctions;
    private readonly IWriteAsOneParameterFactory writeAsOneParameterFactory;
    private readonly IUidContentFactory contentFactory;
    /// <summary>
    /// Not readonly and not a constructor argument; it can be assigned or replaced through the
    /// property at any time after construction.
    /// </summary>
    private IUidResultConverter uidResultConverter;

    public IUidResultConverter UidResultConverter
    {
        get { return uidResultConverter; }
        set { uidResultConverter = value; }
    }

    /// <summary>
    /// settingsProvider is not stored in a field; only the delegates that need it capture it, so it
    /// lives only as long as the dictionary does.
    /// </summary>
    public UidResolver(IActivityManager activityManager,
        ISubscriptionActivityManager subscriptionsActivityManager,
        IBaseTFactory baseTFactory,
        ILogger logger,
        IStatusSerializer statusSerializer,
        IActionFactory actionFactory,
        IActionRequestCallbackFactory actionRequestCallbackFactory,
        IWriteAsOneParameterFactory writeAsOneParameterFactory,
        IUidContentPublishMediatorProvider settingsProvider,
        IUidContentFactory contentFactory)
    {
        this.activityManager = activityManager;
        this.subscriptionsActivityManager = subscriptionsActivityManager;
        this.baseTFactory = baseTFactory;
        this.logger = logger;
        this.statusSerializer = statusSerializer;
        this.actionFactory = actionFactory;
        this.actionRequestCallbackFactory = actionRequestCallbackFactory;
        this.writeAsOneParameterFactory = writeAsOneParameterFactory;
        this.contentFactory = contentFactory;

        // Add throws on a duplicate key, so every type below must appear once; the order of
        // registration has no effect on lookup.
        this.creationFunctions = new Dictionary<Type, Func<BaseRecord, IModelContext, SystemId, IUidBase>>();

        // The lambdas capture the constructor parameters, which hold the same references as the
        // fields. UidResultConverter is read through the property each time a delegate runs. So a
        // converter assigned after construction, but before CreateUidBase is called, reaches the
        // created object.
        this.creationFunctions.Add(typeof(MenuT), (model, modelContext, systemId) => new MenuUid((MenuT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        this.creationFunctions.Add(typeof(WindowT), (model, modelContext, systemId) => new WindowUid((WindowT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        this.creationFunctions.Add(typeof(PageT), (model, modelContext, systemId) => new PageUid((PageT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        this.creationFunctions.Add(typeof(GroupT), (model, modelContext, systemId) => new GroupUid((GroupT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        // The cast cannot fail here, because this delegate is reached only when the record's
        // runtime type is exactly DialogT.
        this.creationFunctions.Add(typeof(DialogT), (model, modelContext, systemId) => new DialogLayoutSummary((DialogT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        this.creationFunctions.Add(typeof(TableT), (model, modelContext, systemId) => new TableUidLayout((TableT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        // Break markers ignore the record, model context and system id; they receive only the
        // converter.
        this.creationFunctions.Add(typeof(ColumnBreakT), (model, modelContext, systemId) => new ColumnBreak(UidResultConverter));
        this.creationFunctions.Add(typeof(RowBreakT), (model, modelContext, systemId) => new RowBreakUid(UidResultConverter));
        this.creationFunctions.Add(typeof(EditDisplayT), (model, modelContext, systemId) => new UidEditDisplayLayout((EditDisplayT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        this.creationFunctions.Add(typeof(ChartT), (model, modelContext, systemId) => new ChartContent((ChartT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        // Unlike its neighbours, this delegate passes contentFactory instead of baseTFactory and
        // settingsProvider. The constructor argument order also differs from the other content
        // types.
        this.creationFunctions.Add(typeof(GraphT), (model, modelContext, systemId) => new GraphContent((GraphT)model, activityManager, subscriptionsActivityManager, modelContext, logger, contentFactory, UidResultConverter, systemId));
        this.creationFunctions.Add(typeof(GridT), (model, modelContext, systemId) => new GridUid((GridT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        // For example, a TextT record produces a TextUid built from the record, the current
        // converter, the context and the system id. It gets no activity managers or logger.
        this.creationFunctions.Add(typeof(TextT), (model, modelContext, systemId) => new TextUid((TextT)model, UidResultConverter, modelContext, systemId));
        this.creationFunctions.Add(typeof(ImageT), (model, modelContext, systemId) => new ImageUid((ImageT)model, activityManager, subscriptionsActivityManager, modelContext, UidResultConverter, baseTFactory, logger, systemId));
        this.creationFunctions.Add(typeof(SourceT), (model, modelContext, systemId) => new ElementSource((SourceT)model, UidResultConverter, modelContext, systemId));
        this.creationFunctions.Add(typeof(VectorT), (model, modelContext, systemId) => new VectorUid((VectorT)model, UidResultConverter, modelContext, systemId));
        this.creationFunctions.Add(typeof(ActionT), (model, modelContext, systemId) => new BookmarkableUidAction((ActionT)model, activityManager, subscriptionsActivityManager, modelContext, actionRequestCallbackFactory, UidResultConverter, logger, systemId));
        this.creationFunctions.Add(typeof(AxisT), (model, modelContext, systemId) => new AxisNode((AxisT)model, activityManager, subscriptionsActivityManager, modelContext, logger, systemId));
        this.creationFunctions.Add(typeof(ParameterT), (model, modelContext, systemId) => new ParameterUid((ParameterT)model, activityManager, subscriptionsActivityManager, modelContext, actionFactory, UidResultConverter, logger, writeAsOneParameterFactory, systemId));
        this.creationFunctions.Add(typeof(MemberParameterT), (model, modelContext, systemId) => new MemberParameterUid((MemberParameterT)model, activityManager, subscriptionsActivityManager, modelContext, actionFactory, UidResultConverter, logger, writeAsOneParameterFactory, systemId));
        // The two status types receive statusSerializer and the context but not the system id or
        // the converter.
        this.creationFunctions.Add(typeof(ElementStatusT), (model, modelContext, systemId) => new ElementStatus((ElementStatusT)model, statusSerializer, modelContext));
        this.creationFunctions.Add(typeof(AttributeStatusT), (model, modelContext, systemId) => new AttributeStatusContent((AttributeStatusT)model, statusSerializer, modelContext));
        this.creationFunctions.Add(typeof(WriteAsOneT), (model, modelContext, systemId) => new WriteAsOneUid((WriteAsOneT)model, activityManager, subscriptionsActivityManager, modelContext, baseTFactory, logger, UidResultConverter, settingsProvider, systemId));
        this.creationFunctions.Add(typeof(LinkT), (model, modelContext, systemId) => new LinkItemData((LinkT)model, UidResultConverter, modelContext, systemId));
        this.creationFunctions.Add(typeof(PluginT), (model, modelContext, systemId) => new PluginUid((PluginT)model, activityManager, subscriptionsActivityManager, modelContext, logger, UidResultConverter, systemId));
    }

    /// <summary>
    /// Dispatches on model.GetType(), so the declared type of the argument plays no part. A null
    /// model throws NullReferenceException from GetType. An unregistered type throws
    /// KeyNotFoundException from the dictionary indexer. Each call builds a new object; nothing is
    /// cached between calls.
    /// </summary>
    public IUidBase CreateUidBase(BaseRecord model, IModelContext modelContext, SystemId systemId)
    {
        // The indexer lookup and the delegate call happen in one expression. Any exception thrown
        // by the created type's constructor propagates unchanged to the caller.
        return creationFunctions[model.GetType()](model, modelContext, systemId);
    }
}

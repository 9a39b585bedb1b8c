/*
 * Factories that receive shared collaborators once through their constructors and pass them,
 * together with the node or name, the model context and the system id given on each call, into
 * every model object they create. The parameter, relations, refresh-relation, functional-group and
 * axis factories return the new object straight away. The two template factories first start the
 * new view's asynchronous initialization and then complete an AsyncResult with either the view or
 * null. Several factories take other factories as constructor arguments (RefreshRelationFactory
 * takes a relations factory, and the template factories take parameter, functional-group and
 * refresh-relation factories), so those factories have to be built first.
 */
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using System;

/// <summary>
/// Builds Parameter objects. Both overloads pass the same five injected collaborators, so every
/// parameter from one factory instance shares one activity manager, subscription activity manager,
/// logger, action factory and write-as-one factory.
/// </summary>
public class ParameterFactory : IParameterFactory
{
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subActivityManager;
    private readonly ILogger _logger;
    private readonly IActionFactory _actionFactory;
    private readonly IWriteAsOneParameterFactory writeAsOneParameterFactory;

    public ParameterFactory(IActivityManager activityManager, ISubscriptionActivityManager subActivityManager, ILogger logger, IActionFactory actionFactory, IWriteAsOneParameterFactory writeAsOneParameterFactory)
    {
        this._activityManager = activityManager;
        this._subActivityManager = subActivityManager;
        this._logger = logger;
        this._actionFactory = actionFactory;
        this.writeAsOneParameterFactory = writeAsOneParameterFactory;
    }
    /// <summary>
    /// Builds the parameter from a Node that is already resolved. The argument order here must
    /// match the Parameter constructor exactly, because several of its arguments are interfaces
    /// that a swap could confuse.
    /// </summary>
    public IParameter CreateParameter(Node node, IModelContext modelContext, SystemId systemId)
    {
        return new Parameter(node, _activityManager, _subActivityManager, modelContext, _actionFactory, _logger, writeAsOneParameterFactory, systemId);
    }

    /// <summary>
    /// Same as CreateParameter, but it starts from a NodeId, so Parameter gets only the identifier
    /// rather than a Node.
    /// </summary>
    public IParameter CreateParameterFromNodeId(NodeId node, IModelContext modelContext, SystemId systemId)
    {
        return new Parameter(node, _activityManager, _subActivityManager, modelContext, _actionFactory, _logger, writeAsOneParameterFactory, systemId);
    }
}

/// <summary>
/// Produces IRefreshRelation instances as LeftRelation objects and passes its injected
/// IRelationsParameterFactory on to each one.
/// </summary>
public class RefreshRelationFactory : IRefreshRelationFactory
{
    private readonly IActivityManager _activityManager;
    private readonly ILogger _logger;
    private readonly ISubscriptionActivityManager _subActivityManager;
    private readonly IRelationsParameterFactory _relationsParameterFactory;

    public RefreshRelationFactory(IActivityManager activityManager, ISubscriptionActivityManager subActivityManager, IRelationsParameterFactory relationsParameterFactory, ILogger logger)
    {
        this._activityManager = activityManager;
        this._logger = logger;
        this._subActivityManager = subActivityManager;
        this._relationsParameterFactory = relationsParameterFactory;
    }

    /// <summary>
    /// Each call returns a new LeftRelation, and nothing is cached, so two calls for the same node
    /// give two separate objects.
    /// </summary>
    public IRefreshRelation CreateRefreshRelation(Node node, IModelContext modelContext, SystemId systemId)
    {
        return new LeftRelation(node, _activityManager, _subActivityManager, _relationsParameterFactory, _logger, modelContext, systemId);
    }
}

/// <summary>
/// Relations factory handed to RefreshRelationFactory through its IRelationsParameterFactory parameter.
/// </summary>
public class RelationsParameterFactory : IRelationsParameterFactory
{
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subActivityManager;
    private readonly ILogger _logger;
    private readonly IActionFactory _actionFactory;
    private readonly IWriteAsOneParameterFactory writeAsOneParameterFactory;

    public RelationsParameterFactory(IActivityManager activityManager, ISubscriptionActivityManager subActivityManager, ILogger logger, IActionFactory actionFactory, IWriteAsOneParameterFactory writeAsOneParameterFactory)
    {
        this._activityManager = activityManager;
        this._subActivityManager = subActivityManager;
        this._logger = logger;
        this._actionFactory = actionFactory;
        this.writeAsOneParameterFactory = writeAsOneParameterFactory;
    }

    public IRelationsParameter CreateRelationsParameter(NodeId nodeId, IModelContext modelContext, SystemId systemId)
    {
        // Takes the same dependency set as ParameterFactory but builds a RelationsParameter from a
        // NodeId.
        return new RelationsParameter(nodeId, _activityManager, _subActivityManager, modelContext, _actionFactory, _logger, writeAsOneParameterFactory, systemId);
    }
}

/// <summary>
/// Builds template edit views whose initialization finishes asynchronously. It holds thirteen
/// collaborators that it only forwards to each new TemplateEditView.
/// </summary>
public class TemplateEditViewFactory : ITemplateEditViewProvider
{
    private readonly IActivityManager _activityManager;
    private readonly ITopLevelFunctionalGroupFactory _functionalFactory;
    private readonly IParameterFactory _parametersFactory;
    private readonly IBlockFactory _blockFactory;
    private readonly ILogger _logger;
    private readonly ISubscriptionActivityManager _subActivityManager;
    private readonly IBaseTFactory _baseTFactory;
    private readonly IUidResultConverter converter;
    private readonly IActionFactory _actionFactory;
    private readonly IImageFactory _imageFactory;
    private readonly IDdTemplateFactory _ddTemplateFactory;
    private readonly IUnitRelationFactory _unitRelationFactory;
    private readonly IRefreshRelationFactory _refreshRelationFactory;

    /// <summary>
    /// The parameter order (image factory before action factory) differs from the order of the
    /// assignments below. Named types keep the two from mixing up, but any new parameter has to be
    /// added to both this list and the TemplateEditView call.
    /// </summary>
    public TemplateEditViewFactory(IActivityManager activityManager,
        ITopLevelFunctionalGroupFactory functionalFactory,
        IParameterFactory parametersFactory,
        IBlockFactory blockFactory,
        ILogger logger,
        ISubscriptionActivityManager subActivityManager,
        IBaseTFactory baseTFactory,
        IUidResultConverter converter,
        IImageFactory imageFactory,
        IActionFactory actionFactory,
        IDdTemplateFactory ddTemplateFactory,
        IUnitRelationFactory unitRelationFactory,
        IRefreshRelationFactory refreshRelationFactory
        )
    {
        this._activityManager = activityManager;
        this._functionalFactory = functionalFactory;
        this._parametersFactory = parametersFactory;
        this._logger = logger;
        this._subActivityManager = subActivityManager;
        this._blockFactory = blockFactory;
        this._baseTFactory = baseTFactory;
        this.converter = converter;
        this._actionFactory = actionFactory;
        this._imageFactory = imageFactory;
        this._unitRelationFactory = unitRelationFactory;
        this._refreshRelationFactory = refreshRelationFactory;
        this._ddTemplateFactory = ddTemplateFactory;
    }

    /// <summary>
    /// A blocking convenience wrapper. It passes a no-op callback and null state, then hands the
    /// IAsyncResult directly to EndGetTemplateEditView. The result is null when initialization
    /// reports failure.
    /// </summary>
    public ITemplateEditView GetTemplateEditView(string name, IModelContext modelContext, SystemId systemId)
    {
        IAsyncResult ar = BeginGetTemplateEditView(name, modelContext, systemId, (result) => { }, null);
        return EndGetTemplateEditView(ar);
    }
    public IAsyncResult BeginGetTemplateEditView(string name, IModelContext modelContext, SystemId systemId, AsyncCallback callback, Object asyncState)
    {

        // Made before the view so that it can travel in the initialization state. The caller's
        // callback and asyncState are stored here, not on the view.
        AsyncResult<ITemplateEditView> result = new AsyncResult<ITemplateEditView>(callback, asyncState);

        // A new view on every call. Name, model context and system id come from the caller, and
        // everything else comes from the injected fields.
        ITemplateEditView templateEditView = new TemplateEditView(name, _activityManager, _functionalFactory, _parametersFactory, this._blockFactory, _logger, _subActivityManager, modelContext, _baseTFactory, converter, _imageFactory, _actionFactory, _ddTemplateFactory, _unitRelationFactory, _refreshRelationFactory, systemId);

        // The view and the pending result are passed as a Tuple in AsyncState. This lets the
        // lambda end the initialization on that exact view and complete the matching result
        // without capturing locals.
        templateEditView.BeginInitialize(new AsyncCallback(
            (initResult) =>
            {
                Tuple<ITemplateEditView, AsyncResult<ITemplateEditView>> state = (Tuple<ITemplateEditView, AsyncResult<ITemplateEditView>>)initResult.AsyncState;
                // EndInitialize returns a bool. True completes the result with the view, and false
                // completes it with null instead of an exception.
                if (state.Item1.EndInitialize(initResult))
                {
                    state.Item2.SetAsCompleted(state.Item1, null, false);
                }
                else
                {
                    // Failure shows up only as a null view, so callers of EndGetTemplateEditView
                    // or GetTemplateEditView have to check for null.
                    state.Item2.SetAsCompleted(null, null, false);
                }
            }), new Tuple<ITemplateEditView, AsyncResult<ITemplateEditView>>(templateEditView, result));

        // Returned to the caller while initialization may still be running. Completion happens
        // only inside the callback above.
        return result;
    }
    public ITemplateEditView EndGetTemplateEditView(IAsyncResult ar)
    {
        // The cast requires the IAsyncResult to come from BeginGetTemplateEditView. Any other
        // implementation throws InvalidCastException here.
        return ((AsyncResult<ITemplateEditView>)ar).EndInvoke();
    }
}

/// <summary>
/// Mirrors TemplateEditViewFactory with the same thirteen collaborators and the same Begin/End
/// flow, but it creates TemplateView objects for the read-side ITemplateViewProvider.
/// </summary>
public class TemplateViewFactory : ITemplateViewProvider
{
    private readonly IActivityManager _activityManager;
    private readonly ITopLevelFunctionalGroupFactory _functionalFactory;
    private readonly IParameterFactory _parametersFactory;
    private readonly IBlockFactory _blockFactory;
    private readonly ILogger _logger;
    private readonly ISubscriptionActivityManager _subActivityManager;
    private readonly IBaseTFactory _baseTFactory;
    private readonly IUidResultConverter converter;
    private readonly IActionFactory _actionFactory;
    private readonly IImageFactory _imageFactory;
    private readonly IDdTemplateFactory _ddTemplateFactory;
    private readonly IUnitRelationFactory _unitRelationFactory;
    private readonly IRefreshRelationFactory _refreshRelationFactory;

    /// <summary>
    /// As in the edit-view factory, the image factory comes before the action factory here, while
    /// the assignment order differs. Keep this list and the TemplateView call in sync.
    /// </summary>
    public TemplateViewFactory(IActivityManager activityManager,
        ITopLevelFunctionalGroupFactory functionalFactory,
        IParameterFactory parametersFactory,
        IBlockFactory blockFactory,
        ILogger logger,
        ISubscriptionActivityManager subActivityManager,
        IBaseTFactory baseTFactory,
        IUidResultConverter converter,
        IImageFactory imageFactory,
        IActionFactory actionFactory,
        IDdTemplateFactory ddTemplateFactory,
        IUnitRelationFactory unitRelationFactory,
        IRefreshRelationFactory refreshRelationFactory
        )
    {
        this._activityManager = activityManager;
        this._functionalFactory = functionalFactory;
        this._parametersFactory = parametersFactory;
        this._logger = logger;
        this._subActivityManager = subActivityManager;
        this._blockFactory = blockFactory;
        this._baseTFactory = baseTFactory;
        this.converter = converter;
        this._actionFactory = actionFactory;
        this._imageFactory = imageFactory;
        this._unitRelationFactory = unitRelationFactory;
        this._refreshRelationFactory = refreshRelationFactory;
        this._ddTemplateFactory = ddTemplateFactory;
    }

    /// <summary>
    /// Synchronous form: a no-op callback and null state, with the IAsyncResult passed directly to
    /// EndGetTemplateView. It returns null when initialization fails.
    /// </summary>
    public ITemplateView GetTemplateView(string name, IModelContext modelContext, SystemId systemId)
    {
        IAsyncResult ar = BeginGetTemplateView(name, modelContext, systemId, (result) => { }, null);
        return EndGetTemplateView(ar);
    }
    public IAsyncResult BeginGetTemplateView(string name, IModelContext modelContext, SystemId systemId, AsyncCallback callback, Object asyncState)
    {

        AsyncResult<ITemplateView> result = new AsyncResult<ITemplateView>(callback, asyncState);

        // Uses the same argument order as the TemplateEditView construction, so a change to one
        // constructor's signature usually has to be made in both factories.
        ITemplateView templateView = new TemplateView(name, _activityManager, _functionalFactory, _parametersFactory, this._blockFactory, _logger, _subActivityManager, modelContext, _baseTFactory, converter, _imageFactory, _actionFactory, _ddTemplateFactory, _unitRelationFactory, _refreshRelationFactory, systemId);

        // The Tuple in AsyncState carries the view and its AsyncResult so that the callback
        // completes the result belonging to this call.
        templateView.BeginInitialize(new AsyncCallback(
            (initResult) =>
            {
                Tuple<ITemplateView, AsyncResult<ITemplateView>> state = (Tuple<ITemplateView, AsyncResult<ITemplateView>>)initResult.AsyncState;
                if (state.Item1.EndInitialize(initResult))
                {
                    state.Item2.SetAsCompleted(state.Item1, null, false);
                }
                else
                {
                    // A failed initialization completes with null rather than an exception, which
                    // callers have to handle.
                    state.Item2.SetAsCompleted(null, null, false);
                }
            }), new Tuple<ITemplateView, AsyncResult<ITemplateView>>(templateView, result));

        return result;
    }
    public ITemplateView EndGetTemplateView(IAsyncResult ar)
    {
        // Only accepts IAsyncResult instances created by BeginGetTemplateView, because of the cast
        // to AsyncResult<ITemplateView>.
        return ((AsyncResult<ITemplateView>)ar).EndInvoke();
    }
}

/// <summary>
/// Creates top-level functional groups that share one UID factory and one functional group factory.
/// </summary>
public class TopLevelFunctionalGroupFactory : ITopLevelFunctionalGroupFactory
{
    /// <summary>
    /// Injected once and forwarded to every TopLevelFunctionalGroup together with the functional
    /// group factory.
    /// </summary>
    private readonly IUidProvider _uidFactory;
    private readonly IFunctionalGroupFactory _functionalGroupFactory;
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subActivityManager;
    private readonly ILogger _logger;

    public TopLevelFunctionalGroupFactory(IUidProvider uidFactory,
        IFunctionalGroupFactory functionalGroupFactory,
        IActivityManager activityManager,
        ISubscriptionActivityManager subActivityManager,
        ILogger logger)
    {
        this._uidFactory = uidFactory;
        this._functionalGroupFactory = functionalGroupFactory;
        this._activityManager = activityManager;
        this._subActivityManager = subActivityManager;
        this._logger = logger;
    }

    /// <summary>
    /// Builds a group from a Node that is already resolved. The argument order matches the
    /// constructor used by CreateTopLevelFunctionalGroupByPath, so the two differ only in their
    /// first argument.
    /// </summary>
    public ITopLevelFunctionalGroup CreateTopLevelFunctionalGroup(Node node, IModelContext modelContext, SystemId systemId)
    {
        return new TopLevelFunctionalGroup(node, _uidFactory, _functionalGroupFactory, _activityManager, _subActivityManager, _logger, modelContext, systemId);
    }

    /// <summary>
    /// Starts from a name string instead of a Node, using the other TopLevelFunctionalGroup
    /// constructor.
    /// </summary>
    public ITopLevelFunctionalGroup CreateTopLevelFunctionalGroupByPath(string name, IModelContext modelContext, SystemId systemId)
    {
        return new TopLevelFunctionalGroup(name, _uidFactory, _functionalGroupFactory, _activityManager, _subActivityManager, _logger, modelContext, systemId);
    }
}

/// <summary>
/// Creates AxisNode instances for the IUidAxis interface. It needs only the two activity managers
/// and the logger, and no action or parameter factories.
/// </summary>
public class UidAxisFactory : IUidAxisFactory
{
    private readonly IActivityManager activityManager;
    private readonly ISubscriptionActivityManager subActivityManager;
    private readonly ILogger logger;

    public UidAxisFactory(IActivityManager activityManager, ISubscriptionActivityManager subActivityManager, ILogger logger)
    {
        this.activityManager = activityManager;
        this.subActivityManager = subActivityManager;
        this.logger = logger;
    }

    /// <summary>
    /// Returns a new AxisNode for each call. The model context and system id are the caller's, and
    /// the managers and logger are the ones this factory shares.
    /// </summary>
    public IUidAxis CreateUidAxis(NodeId nodeId, IModelContext modelContext, SystemId systemId)
    {
        return new AxisNode(nodeId, activityManager, subActivityManager, modelContext, logger, systemId);
    }
}

/*
 * Creates action nodes and the request callbacks those nodes use. ActionFactory builds an
 * ActionNode for a node id, given either directly or taken from a Node, and passes along its
 * stored managers, callback factory and logger. ActionRequestCallbackFactory makes one
 * ActionRequestForwarder per call. Its parameter and action-information factories are settable
 * properties rather than constructor arguments, so they must be assigned before callbacks are
 * created; until then both fields hold null.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Every action it creates is a BlockSpecifierBase that shares this factory's managers, callback factory and
/// logger. Only the node id and the context differ between them.
/// </summary>
public class ActionFactory : IActionFactory
{
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subscriptionActivityManager;
    private readonly ILogger _logger;

    private readonly IActionRequestCallbackFactory _actionRequestCallbackFactory;

    public ActionFactory(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IActionRequestCallbackFactory actionRequestCallbackFactory, ILogger logger)
    {
        this._activityManager = activityManager;
        this._subscriptionActivityManager = subscriptionActivityManager;
        this._actionRequestCallbackFactory = actionRequestCallbackFactory;
        this._logger = logger;
    }

    public IAction CreateAction(Velledex.CCS.InformationModel.Data.NodeId nodeId, IModelContext modelContext, Velledex.CCS.Common.Data.SystemId modelContextSystemId)
    {
        return new ActionNode(nodeId, this._activityManager, this._subscriptionActivityManager, modelContext, this._actionRequestCallbackFactory, this._logger, modelContextSystemId);
    }

    /// <summary>
    /// Only node.NodeId is read, so this gives the same result as CreateAction with that id. A null
    /// node throws NullReferenceException.
    /// </summary>
    public IAction CreateActionFromNode(Node node, IModelContext modelContext, Velledex.CCS.Common.Data.SystemId modelContextSystemId)
    {
        return new ActionNode(node.NodeId, this._activityManager, this._subscriptionActivityManager, modelContext, this._actionRequestCallbackFactory, this._logger, modelContextSystemId);
    }
}

public class ActionRequestCallbackFactory : IActionRequestCallbackFactory
{
    private readonly IUidProvider _uidFactory;
    private readonly ILogger _logger;

    /// <summary>
    /// These two fields are not readonly because they are filled in after construction. In
    /// ClientBootstrapper the ParameterFactory is built from an ActionFactory that itself takes
    /// this object, so it can only be supplied afterwards.
    /// </summary>
    private IParameterFactory _parameterFactory;
    private IAdditionalActionInformationFactory _actionCallbackFactory;

    public ActionRequestCallbackFactory(IUidProvider uidFactory, ILogger logger)
    {
        this._uidFactory = uidFactory;
        this._logger = logger;
    }

    public IParameterFactory ParameterFactory
    {
        get
        {
            return _parameterFactory;
        }
        set { _parameterFactory = value; }
    }

    public IAdditionalActionInformationFactory ActionCallbackFactory
    {
        get
        {
            return _actionCallbackFactory;
        }
        set { _actionCallbackFactory = value; }
    }

    public Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback CreateActionRequestCallback(IModelContext modelContext, Velledex.CCS.Common.Data.SystemId modelContextSystemId)
    {
        // The properties are read at call time. Each forwarder therefore gets whatever factories
        // are set at that moment, and a later reassignment affects only callbacks created after
        // it.
        return new ActionRequestForwarder(modelContext, this._uidFactory, this.ParameterFactory, this.ActionCallbackFactory, this._logger, modelContextSystemId);
    }
}

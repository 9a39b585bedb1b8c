using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// A parameter whose value is written as one.
/// </summary>
public class WriteAsOneParameterModel : ParameterBase, IWriteAsOneParameter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WriteAsOneParameterModel"/> class.
    /// </summary>
    /// <param name="nodeId">    The node id of the node.</param>
    /// <param name="activity">                 The activity manager, used to control group activity operations</param>
    /// <param name="subscriptionActivity">     Subscription activity manager</param>
    /// <param name="modelContext">             The model context used to create this instance.</param>
    /// <param name="actionFactory">    The action factory.</param>
    /// <param name="logger">                   The logger.</param>
    /// <param name="writeAsOneParameterFactory">The write-as-one parameter factory.</param>
    /// <param name="systemId">                 The system identifier of the Data Manager.</param>
    public WriteAsOneParameterModel(
        NodeId nodeId,
        IActivityManager activity,
        ISubscriptionActivityManager subscriptionActivity,
        IModelContext modelContext,
        IActionFactory actionFactory,
        Velledex.CCS.Common.Logging.Interfaces.ILogger logger,
        IWriteAsOneParameterFactory writeAsOneParameterFactory,
        SystemId systemId)
        : base(nodeId, activity, subscriptionActivity, modelContext, actionFactory, logger, writeAsOneParameterFactory, systemId)
    {
    }
}

/*
 * Gives relation parameters their own type that implements IRelationsParameter, with all behaviour
 * coming from ParameterBase.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

public class RelationsParameter : ParameterBase, IRelationsParameter
{
    /// <summary>
    /// Forwards every argument unchanged to ParameterBase and adds no checks or state of its own,
    /// so any validation of these arguments is left to the base constructor.
    /// </summary>
    public RelationsParameter(NodeId id, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
        IModelContext modelContext, IActionFactory actionFactory, ILogger logger, IWriteAsOneParameterFactory writeAsOneParameterFactory, SystemId systemId)
        :
        base(id, activityManager, subscriptionActivityManager, modelContext, actionFactory, logger,
            writeAsOneParameterFactory, systemId)
    {
    }
}

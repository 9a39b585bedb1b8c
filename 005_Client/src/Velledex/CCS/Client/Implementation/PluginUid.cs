using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A "Plugin" element of a UID: the node it names, browsed and read like any node.
    /// </summary>
    public class PluginUid : BaseNode, IUidPlugin
    {
        public PluginUid(PluginT pluginT, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext, ILogger logger, IUidResultConverter uidResultConverter, SystemId systemId)
            : base(new NodeId((pluginT ?? throw new ArgumentNullException(nameof(pluginT))).GetNodeIdString()), activityManager, subscriptionActivityManager, logger, modelContext, systemId)
        {
        }
    }
}

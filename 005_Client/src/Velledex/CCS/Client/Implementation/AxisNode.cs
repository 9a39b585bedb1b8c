using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Defines an abstraction used to represent data associated with the axis in the client.
    /// </summary>
    public class AxisNode : BaseNode, IUidAxis
    {
        /// <summary>
        /// Initializes a new instance of the Axis class.
        /// </summary>
        /// <param name="axisT">Ties this Axis object to a global Axis element hierarchy.</param>
        /// <param name="activityManager">Used to turn requests and responses back on the particular communication action, if any.</param>
        /// <param name="subscriptionActivityManager">Used to turn requests for subscriptions into communications responses for providing operational information to the client.</param>
        /// <param name="modelContext">Collection of project, globalization, protocol, language, date and time formats, processor, network.</param>
        /// <param name="logger">Logger instance</param>
        /// <param name="systemId">The systemId for this instance of the entity model</param>
        public AxisNode(AxisT axisT, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IModelContext modelContext, ILogger logger, SystemId systemId)
            : base(new NodeId((axisT ?? throw new ArgumentNullException(nameof(axisT), "the axisT cannot be null.")).GetNodeIdString()), activityManager, subscriptionActivityManager, logger, modelContext, systemId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Axis class.
        /// </summary>
        /// <param name="nodeId">The full NodeId of this AxisNode instance.</param>
        /// <param name="activityManager">Used to turn requests and responses back on the particular communication action, if any.</param>
        /// <param name="subscriptionActivityManager">Used to turn requests for subscriptions into communications responses for providing operational information to the client.</param>
        /// <param name="modelContext">Collection of project, globalization, protocol, language, date and time formats, processor, network.</param>
        /// <param name="logger">Logger instance</param>
        /// <param name="systemId">The systemId for this instance of the entity model</param>
        public AxisNode(NodeId nodeId, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IModelContext modelContext,  ILogger logger, SystemId systemId)
            : base(nodeId, activityManager, subscriptionActivityManager, logger, modelContext, systemId)
        {
        }
    }
}

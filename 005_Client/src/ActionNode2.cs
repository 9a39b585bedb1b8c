/*
 * Wraps a node of the uid model as an action by passing every constructor argument unchanged to
 * ActionNodeBase, and adds a bookmark getter that returns the base class's bookmark.
 */
using System.Diagnostics.CodeAnalysis;

using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;

    /// <summary>
    /// An object model node for a ActionT uid model element.
    /// </summary>
    public class ActionNode2 : ActionNodeBase, IUidAction
    {
        /// <summary>
        /// All node behaviour comes from the base constructor, since this constructor body is empty
        /// and no argument is checked or stored here.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public ActionNode2(NodeId nodeId, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IModelContext modelContext, IActionRequestCallbackFactory actionRequestCallbackFactory, ILogger logger, SystemId systemId) : base(nodeId, activityManager, subscriptionActivityManager, modelContext, actionRequestCallbackFactory, logger, systemId)
        {
        }

        /// <inheritdoc />
        public SingleResult<string> GetBookmark() { return this.GetBaseBookmark(); }
    }

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation.Actions;
using System;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class UnsolicitedUiActionNode : BaseNode, ActionNode, IConfigurationNode, IActionTypeProvider, INode
    {
        private readonly object _lockObject = new object();
        /// <summary>
        /// Requires "ConfigurationManager", "AccessControlNode" and "ActionType" entries in the
        /// node data; a missing key throws ArgumentException, and a value of the wrong type throws
        /// InvalidCastException.
        /// </summary>
        public UnsolicitedUiActionNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // Keys are checked in order, so only the first missing entry is reported.
            if (!nodeData.Data.ContainsKey("ConfigurationManager"))
            {
                throw new ArgumentException("ConfigurationManager not found in Node Data", nameof(nodeData));
            }
            this.ConfigurationManager = (IConfigurationManager)nodeData.Data["ConfigurationManager"];

            if (!nodeData.Data.ContainsKey("AccessControlNode"))
            {
                throw new ArgumentException("Access control node not found in Node Data", nameof(nodeData));
            }
            this.AccessControlNode = (IAccessControlNode)nodeData.Data["AccessControlNode"];

            if (!nodeData.Data.ContainsKey("ActionType"))
            {
                throw new ArgumentException("ActionType not found in Node Data", nameof(nodeData));
            }
            // Unboxing needs the stored value to be an ActionTypeEnum, or its underlying integer
            // type; any other type throws.
            _actionType = (ActionTypeEnum)nodeData.Data["ActionType"];
        }

        public ActionTypeEnum GetActionType()
        {
            // The field is readonly and set only in the constructor, so this lock only orders
            // reads against other users of _lockObject.
            lock (_lockObject)
            {
                return _actionType;
            }
        }

        public IConfigurationManager ConfigurationManager { get; private set; }

        public IAccessControlNode AccessControlNode { get; private set; }

        private readonly ActionTypeEnum _actionType;

        /// <summary>
        /// None: the action runs in the configuration's own workspaces (its reference info carries no workspace); the
        /// entries its requests leave under the node name their workspaces themselves.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle => null;

        /// <summary>
        /// Raised by OnCompletion when the device's action has ended.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// The id of the action the device started: the node is named after it.
        /// </summary>
        public ActionId GetActionId() => new ActionId(BrowseName);

        public void OnCompletion(CallContext context) => Completed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Not supported: the device starts an unsolicited action, the information model never configures one.
        /// </summary>
        public IAsyncResult BeginConfigureAction(ActionConfigureRequest request, AsyncCallback callback, object state) =>
            throw new NotSupportedException("An unsolicited UI action is started by the device.");

        public ConfigureResult EndConfigureAction(IAsyncResult asyncResult) =>
            throw new NotSupportedException("An unsolicited UI action is started by the device.");

        /// <summary>
        /// Cancels the running action of that id in the node's configuration.
        /// </summary>
        public IAsyncResult BeginAbortAction(ActionId actionId, CallContext context, AsyncCallback callback, object state) =>
            ConfigurationManager.BeginCancelAction(new CancelActionSpecifier(actionId, context), callback, state);

        public ActionCallResult EndAbortAction(IAsyncResult asyncResult) => new ActionCallResult(ConfigurationManager.EndCancelAction(asyncResult).Status);
    }
}

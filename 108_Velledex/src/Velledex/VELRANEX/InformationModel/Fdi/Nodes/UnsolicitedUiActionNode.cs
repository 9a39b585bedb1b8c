using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using System;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class UnsolicitedUiActionNode : BaseNode, IActionTypeProvider, INode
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
    }
}

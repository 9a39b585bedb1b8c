/*
 * Carries a request to run an action on a node: the node and relative path, the call context, a
 * system ID, a caller-supplied callback object and an arbitrary client state. The node, path,
 * context and callback are checked before any property is assigned.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using System;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    [Serializable]
    public class InvokeActionSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        public SystemId Id { get; private set; }
        public NodeRelativePath NodeRelativePath { get; private set; }
        public CallContext CallContext { get; private set; }
        /// <summary>
        /// The non-null rule holds only in the constructor; the public setter lets the callback be
        /// replaced later, including with null.
        /// </summary>
        public IActionRequestCallback ActionRequestCallback { get; set; }
        public object ClientState { get; set; }

        public InvokeActionSpecifier(NodeId nodeId, String relativePath, CallContext callContext, SystemId systemId, IActionRequestCallback actionRequestCallback, object clientState)
        {
            if (nodeId == null)
                throw new ArgumentException("Node ID is null");
            if (String.IsNullOrEmpty(relativePath))
                throw new ArgumentException("Relative path is null or empty");
            if (callContext == null)
                throw new ArgumentNullException("callContext", "CallContext is null");
            if (actionRequestCallback == null)
                throw new ArgumentNullException("actionRequestCallback", "IActionRequestCallback is null");

            this.NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };
            this.CallContext = callContext;
            this.ActionRequestCallback = actionRequestCallback;
            // clientState is neither checked nor read here, so null is accepted and the object is
            // simply held.
            this.ClientState = clientState;
            this.Id = systemId;
        }
    }
}

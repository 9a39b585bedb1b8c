using System;
using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.Server;

namespace OPC.UA.UServer
{
    /// <summary>
    /// Holds the server's condition (alarm) nodes and runs the methods called on them, such as the shelving methods.
    /// </summary>
    public class SystemEventManager : CustomNodeManager2
    {
        /// <summary>
        /// Initializes the manager for the given namespaces.
        /// </summary>
        public SystemEventManager(IServerInternal server, params string[] namespaceUris)
        : base(server, namespaceUris)
        {
        }

        /// <summary>
        /// Returns a handle for a node of this manager, or null when the node is not one of its nodes.
        /// </summary>
        public NodeHandle OpcGetManagerHandle(ServerSystemContext context, NodeId nodeId, IDictionary<NodeId, NodeState> cache)
        {
            NodeState node = GetManagerHandle(context, nodeId, cache);
            return node != null ? new NodeHandle(nodeId, node) : null;
        }

        /// <summary>
        /// Returns the node of the handle when it is still valid, otherwise null.
        /// </summary>
        public NodeState OpcValidateNode(ServerSystemContext context, NodeHandle handle, IDictionary<NodeId, NodeState> cache)
        {
            if (handle == null || !ValidateNode(context, handle.Node))
            {
                return null;
            }
            handle.Validated = true;
            return handle.Node;
        }

        /// <summary>
        /// Finds a node of this manager of the expected type.
        /// </summary>
        public new NodeState FindPredefinedNode(NodeId nodeId, Type expectedType)
        {
            return base.FindPredefinedNode(nodeId, expectedType);
        }

        /// <summary>
        /// Calls a method on the object named in the request and stores the outcome in the result.
        /// </summary>
        public ServiceResult Call(ISystemContext context, CallMethodRequest methodToCall, MethodState method, CallMethodResult result)
        {
            NodeState source = base.FindPredefinedNode(methodToCall.ObjectId, null);
            ServiceResult callResult = source == null ? new ServiceResult(StatusCodes.BadNodeIdUnknown) : Call(context, methodToCall, source, method, result);
            result.StatusCode = callResult.StatusCode;
            return callResult;
        }
    }
}

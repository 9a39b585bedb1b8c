/*
 * Holds the node, relative path, call context and system ID for a read-all request. Inputs are
 * checked up front, and the properties can be set only by the constructor.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using System;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    [Serializable]
    public class ReadAllSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        public SystemId Id { get; private set; }
        public NodeRelativePath NodeRelativePath { get; private set; }
        public CallContext CallContext { get; private set; }

        public ReadAllSpecifier(NodeId nodeId, String relativePath, CallContext callContext, SystemId systemId)
        {
            if (nodeId == null)
                throw new ArgumentException("Node ID is null");
            if (String.IsNullOrEmpty(relativePath))
                throw new ArgumentException("Relative path is null or empty");
            if (callContext == null)
                throw new ArgumentNullException("callContext", "CallContext is null");

            // For example, node N with path "a/b" gives NodeRelativePath { NodeId = N,
            // RelativePath = "a/b" }, so consumers get the node and path as one value.
            this.NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };
            this.CallContext = callContext;
            this.Id = systemId;
        }
    }
}

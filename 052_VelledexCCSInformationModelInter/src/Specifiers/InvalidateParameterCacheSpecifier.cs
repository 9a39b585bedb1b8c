/*
 * Packages the target of a parameter-cache invalidation request: a node with a path relative to
 * it, the caller's context and a system ID, all fixed at construction. The constructor validates
 * its inputs before assigning anything, so a thrown exception leaves no partly built object.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using System;



namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    [Serializable]
    public class InvalidateParameterCacheSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        public SystemId Id { get; private set; }
        public NodeRelativePath NodeRelativePath { get; private set; }
        public CallContext CallContext { get; private set; }

        public InvalidateParameterCacheSpecifier(NodeId nodeId, String relativePath, CallContext callContext, SystemId systemId)
        {
            // A null node ID raises a plain ArgumentException with no parameter name, unlike the
            // ArgumentNullException used for the call context.
            if (nodeId == null)
                throw new ArgumentException("Node ID is null");
            if (String.IsNullOrEmpty(relativePath))
                throw new ArgumentException("Relative path is null or empty");
            if (callContext == null)
                throw new ArgumentNullException("callContext", "CallContext is null");

            this.CallContext = callContext;
            // systemId is stored without any check.
            this.Id = systemId;

            this.NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };
        }
    }
}

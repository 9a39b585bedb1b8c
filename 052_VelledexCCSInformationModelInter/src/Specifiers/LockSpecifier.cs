/*
 * Holds the node and relative path to lock, together with the call context and a system ID, and
 * rejects a null node, a null or empty path or a null context before storing anything.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using System;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// It carries no Serializable attribute, so runtime binary serialization of an instance throws
    /// SerializationException.
    /// </summary>
    public class LockSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        public SystemId Id { get; private set; }
        public NodeRelativePath NodeRelativePath { get; private set; }
        public CallContext CallContext { get; private set; }

        public LockSpecifier(NodeId nodeId, String relativePath, CallContext callContext, SystemId systemId)
        {
            if (nodeId == null)
                throw new ArgumentException("Node ID is null.");
            if (String.IsNullOrEmpty(relativePath))
                throw new ArgumentException("Relative path is null or empty.");
            if (callContext == null)
                throw new ArgumentNullException("callContext", "CallContext is null");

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

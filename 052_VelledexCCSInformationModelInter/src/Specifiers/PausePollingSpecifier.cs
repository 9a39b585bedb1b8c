/*
 * Names the node and relative path whose polling is to be paused, along with the call context and
 * a system ID. The three request inputs are validated first, and the values can then be set only
 * by the constructor.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using System;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    [Serializable]
    public class PausePollingSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        public SystemId Id { get; private set; }
        public NodeRelativePath NodeRelativePath { get; private set; }
        public CallContext CallContext { get; private set; }

        public PausePollingSpecifier(NodeId nodeId, String relativePath, CallContext callContext, SystemId systemId)
        {
            if (nodeId == null)
                throw new ArgumentException("Node ID is null");
            // Only null and "" are rejected; a path of spaces such as "  " passes and is stored as
            // given.
            if (String.IsNullOrEmpty(relativePath))
                throw new ArgumentException("Relative path is null or empty");
            if (callContext == null)
                throw new ArgumentNullException("callContext", "CallContext is null");

            this.NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };
            this.CallContext = callContext;
            // systemId is unchecked and may be null.
            this.Id = systemId;
        }
    }
}

/*
 * Carries a request to transfer configuration for a node from a source endpoint to a destination
 * endpoint, with a flag to skip pre-checks. Only the node ID and path are validated, and the
 * system ID is taken from the source.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.TransferConfig;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    public class TransferConfigSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        public TransferConfigEndPoint Source { get; private set; }
        public TransferConfigEndPoint Destination { get; private set; }
        public NodeRelativePath NodeRelativePath { get; private set; }
        public CallContext CallContext { get; private set; }
        public SystemId Id { get; private set; }
        public bool IgnorePreChecks { get; private set; }

        /// <summary>
        /// Leaves every property at its default: null references and IgnorePreChecks false.
        /// </summary>
        public TransferConfigSpecifier()
        {
        }

        public TransferConfigSpecifier(NodeId nodeId, string relativePath, TransferConfigEndPoint source, TransferConfigEndPoint destination, CallContext callContext, bool ignorePreChecks)
        {
            if (nodeId == null)
            {
                throw new ArgumentNullException("nodeId", "Node ID is null.");
            }
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentNullException("relativePath", "Relative path is null or empty.");
            }

            Source = source;
            // source must be non-null, because its SystemId is read here to become this request's
            // Id; destination and callContext are stored without checks.
            Id = source.SystemId;
            CallContext = callContext;
            NodeRelativePath = new NodeRelativePath{NodeId = nodeId, RelativePath = relativePath};
            Destination = destination;
            IgnorePreChecks = ignorePreChecks;
        }
    }
}

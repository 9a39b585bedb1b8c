using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Represents the specifications required for resume polling
    /// </summary>
    public class ResumePollingSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// Gets the node relative path.
        /// </summary>
        /// <value>
        /// The node relative path.
        /// </value>
        public NodeRelativePath NodeRelativePath { get; private set; }

        /// <summary>
        /// Gets the call context.
        /// </summary>
        /// <value>
        /// The call context.
        /// </value>
        public CallContext CallContext { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResumePollingSpecifier"/> class.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="callContext">The call context.</param>
        public ResumePollingSpecifier(NodeId nodeId, string relativePath, CallContext callContext, SystemId systemId)
        {
            // Same validation order and exception types as ReadSpecifier: node ID, then non-empty
            // path, then call context.
            if (nodeId == null)
                throw new ArgumentException($"Node ID is null");

            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentException($"Relative path is null or empty");

            // Only the call context uses ArgumentNullException with a parameter name.
            if (callContext == null)
                throw new ArgumentNullException(nameof(callContext), "CallContext is null");

            // Node and path are combined into the NodeRelativePath that INodeSpecifier exposes.
            NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath,
            };

            CallContext = callContext;
            // System ID is stored unchecked and may be null.
            Id = systemId;
        }

        /// <inheritdoc/>
        public SystemId Id { get; private set; }
    }
}

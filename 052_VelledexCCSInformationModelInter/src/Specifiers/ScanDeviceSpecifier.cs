using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Represents the specifications required for scanning the node
    /// </summary>
    public class ScanDeviceSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// Backed by readonly fields instead of private setters, so these values cannot change even
        /// within the class after construction.
        /// </summary>
        private readonly NodeRelativePath relativePath;

        private readonly CallContext context;

        /// <summary>
        /// Gets the relative path to NodeScanResults.
        /// </summary>
        /// <value>
        /// The relative path.
        /// </value>
        public NodeRelativePath NodeRelativePath => relativePath;

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public CallContext CallContext => context;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanDeviceSpecifier"/> class.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="callContext">The context.</param>
        public ScanDeviceSpecifier(NodeId nodeId, string relativePath, CallContext callContext, SystemId systemId)
        {
            // Validation matches the other node specifiers: ArgumentException for node ID and
            // path, ArgumentNullException for context.
            if (nodeId == null)
                throw new ArgumentException($"Node ID is null.");

            // Null and empty paths are both rejected; whitespace-only paths are accepted.
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentException($"Relative path is null or empty.");

            if (callContext == null)
                throw new ArgumentNullException(nameof(callContext), "CallContext is null");

            // The parameter name shadows the field, so this. is needed to assign the field rather
            // than the string argument.
            this.relativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath,
            };

            this.context = callContext;
            // System ID is stored unchecked and may be null.
            Id = systemId;
        }

        /// <inheritdoc/>
        public SystemId Id { get; private set; }
    }
}

using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates the specifications required for a read action
    /// </summary>
    public class ReadSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// Gets the relative path.
        /// </summary>
        /// <value>
        /// The node relative path.
        /// </value>
        public NodeRelativePath NodeRelativePath { get; private set; }

        /// <summary>
        /// Gets the attribute names.
        /// </summary>
        /// <value>
        /// The attribute names.
        /// </value>
        public IEnumerable<string> AttributeNames { get; private set; }

        /// <summary>
        /// Gets the call context.
        /// </summary>
        /// <value>
        /// The call context.
        /// </value>
        public CallContext CallContext { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadSpecifier"/> class.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="attributeNames">The attribute names.</param>
        /// <param name="callContext">The call context.</param>
        /// <param name="systemId">System ID</param>
        /// <exception cref="ArgumentNullException">CallContext is null</exception>
        public ReadSpecifier(
            NodeId nodeId,
            string relativePath,
            IEnumerable<string> attributeNames,
            CallContext callContext,
            SystemId systemId)
        {
            // Null node ID raises ArgumentException, not ArgumentNullException, so callers
            // catching only the latter for missing inputs will not see it.
            if (nodeId == null)
                throw new ArgumentException($"Node ID is null");

            // An empty path is rejected as well as null, so every read names some path under the
            // node.
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentException($"Relative path is null or empty");

            // An empty attribute list passes; only null is rejected.
            if (attributeNames == null)
                throw new ArgumentException($"Node attributes is null");

            if (callContext == null)
                throw new ArgumentNullException(nameof(callContext), "CallContext is null");

            // The node and path are bundled into one NodeRelativePath, which is what
            // INodeSpecifier exposes to consumers.
            NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath,
            };

            // The sequence is stored as given, not copied, so a lazy or later-changed enumerable
            // is read when consumed.
            AttributeNames = attributeNames;
            CallContext = callContext;
            // System ID is not checked and may be null.
            Id = systemId;
        }

        /// <inheritdoc/>
        public SystemId Id { get; private set; }
    }
}

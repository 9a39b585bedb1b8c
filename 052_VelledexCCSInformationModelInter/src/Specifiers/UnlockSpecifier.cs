using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Specifier used for the unlock request operation.
    /// </summary>
    public class UnlockSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// ID of the owning SAL
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// Node ID and relative path.
        /// </summary>
        public NodeRelativePath NodeRelativePath { get; private set; }

        /// <summary>
        /// Call context detailing origin of the request.
        /// </summary>
        public CallContext CallContext { get; private set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="nodeId">Node ID.</param>
        /// <param name="relativePath">Relative path.</param>
        /// <param name="callContext">Call context detailing origin of the request.</param>
        /// <param name="systemId">ID of the owning SAL.</param>
        public UnlockSpecifier(NodeId nodeId, string relativePath, CallContext callContext, SystemId systemId)
        {
            // This throws ArgumentException without a parameter name, unlike the
            // ArgumentNullException used for the call context, so callers catching by exception
            // type see two different kinds here.
            if (nodeId == null) throw new ArgumentException($"Node ID is null.");

            // An empty string is rejected as well as null, so a path consisting only of the node
            // itself cannot be expressed through this constructor.
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentException($"Relative path is null or empty.");

            if (callContext == null) throw new ArgumentNullException(nameof(callContext), "CallContext is null");

            // Node and path are combined into one NodeRelativePath, which is what the node
            // specifier contract exposes; the system ID is stored unchecked.
            NodeRelativePath = new NodeRelativePath { NodeId = nodeId, RelativePath = relativePath };
            CallContext = callContext;
            Id = systemId;
        }
    }
}

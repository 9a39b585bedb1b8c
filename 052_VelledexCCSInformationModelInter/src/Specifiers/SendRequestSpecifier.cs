using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Send specifier.
    /// </summary>
    public class SendRequestSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// The unique identifier for the system for which the selection request is to be sent.
        /// </summary>
        private SystemId id;
        /// <summary>
        /// The node relative path.
        /// </summary>
        private NodeRelativePath nodeRelativePath;
        /// <summary>
        /// The call context.
        /// </summary>
        private CallContext callContext;
        /// <summary>
        /// The payload.
        /// </summary>
        private SendRequestPayload payload;

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public SystemId Id
        {
            get
            {
                return id;
            }

            // All setters are private and only the constructor calls them, so the instance does
            // not change after creation.
            private set
            {
                id = value;
            }
        }

        /// <summary>
        /// Gets the node relative path.
        /// </summary>
        /// <value>The node relative path.</value>
        public NodeRelativePath NodeRelativePath
        {
            get
            {
                return nodeRelativePath;
            }

            private set
            {
                nodeRelativePath = value;
            }
        }

        /// <summary>
        /// Gets the call context.
        /// </summary>
        /// <value>The call context.</value>
        public CallContext CallContext
        {
            get
            {
                return callContext;
            }

            private set
            {
                callContext = value;
            }
        }

        /// <summary>
        /// Gets the payload.
        /// </summary>
        /// <value>The payload.</value>
        public SendRequestPayload Payload
        {
            get
            {
                return payload;
            }

            private set
            {
                payload = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.SendRequestSpecifier"/> class.
        /// </summary>
        /// <param name="nodeId">Node identifier.</param>
        /// <param name="relativePath">Node relative path.</param>
        /// <param name="callContext">Method context.</param>
        /// <param name="payload">Method payload.</param>
        /// <param name="systemId">System identifier.</param>
        public SendRequestSpecifier(NodeId nodeId, string relativePath, CallContext callContext, SendRequestPayload payload, SystemId systemId)
        {
            // As in the raw variant, a null nodeId throws ArgumentException without a parameter
            // name, not ArgumentNullException.
            if(nodeId == null)
            {
                // string.Format with no arguments returns the format string as given.
                throw new ArgumentException(string.Format("Node ID is null" ));
            }

            // Null and empty paths are rejected. A path made only of whitespace is accepted.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException(string.Format("Relative path is null or empty"));
            }

            if (callContext == null)
            {
                throw new ArgumentNullException("callContext", "CallContext is null");
            }

            // After construction, Payload and CallContext are never null because they are checked
            // here.
            if (payload == null)
            {
                throw new ArgumentNullException("payload", "Payload is Null.");
            }

            // Same shape as SendRawRequestSpecifier, except that a typed SendRequestPayload takes
            // the place of a raw RequestBase. The checks run in the same order.
            NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };
            CallContext = callContext;
            Payload = payload;
            // The system id is stored without a check, so Id may be null.
            Id = systemId;
        }
    }
}

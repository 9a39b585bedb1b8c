using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Send specifier.
    /// </summary>
    public class SendRawRequestSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// The unique identifier for the system for which the selection request is to be sent.
        /// </summary>
        private readonly SystemId id;
        /// <summary>
        /// The node relative path.
        /// </summary>
        private readonly NodeRelativePath nodeRelativePath;
        /// <summary>
        /// The call context.
        /// </summary>
        private readonly CallContext callContext;
        /// <summary>
        /// The request.
        /// </summary>
        private RequestBase request;

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public SystemId Id => id;

        /// <summary>
        /// Gets the node relative path.
        /// </summary>
        /// <value>The node relative path.</value>
        public NodeRelativePath NodeRelativePath => nodeRelativePath;

        /// <summary>
        /// Gets the call context.
        /// </summary>
        /// <value>The call context.</value>
        public CallContext CallContext => callContext;

        /// <summary>
        /// Gets the request.
        /// </summary>
        /// <value>The request.</value>
        public RequestBase Request
        {
            get
            {
                return request;
            }

            // Only the constructor writes this property, so the request stays fixed after
            // construction even though the field is not readonly.
            private set
            {
                request = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="Velledex.CCS.InformationModel.Interfaces.Specifiers.SendRawRequestSpecifier"/> class.
        /// </summary>
        /// <param name="nodeId">Node identifier.</param>
        /// <param name="relativePath">Relative path.</param>
        /// <param name="callContext">Call context.</param>
        /// <param name="request">Request.</param>
        /// <param name="systemId">System identifier.</param>
        public SendRawRequestSpecifier(NodeId nodeId, string relativePath, CallContext callContext, RequestBase request, SystemId systemId)
        {
            // Throws ArgumentException rather than ArgumentNullException and names no parameter.
            // Code catching the null-specific exception type will not catch this case.
            if(nodeId == null)
            {
                throw new ArgumentException("Node ID is null");
            }

            // Both null and the empty string are rejected, so RelativePath is never empty after
            // construction. A path made only of whitespace still passes.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException("Relative path is null or empty");
            }

            if (callContext == null)
            {
                throw new ArgumentNullException("callContext", "CallContext is null");
            }

            // A null request is refused here, so the Request getter never returns null.
            if (request == null)
            {
                throw new ArgumentNullException("request", "Payload is Null.");
            }

            // Node and path are combined into one NodeRelativePath here, so callers of
            // INodeSpecifier always see both values together.
            nodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };
            this.callContext = callContext;
            Request = request;
            // The system id is never checked and may be null.
            id = systemId;
        }
    }
}

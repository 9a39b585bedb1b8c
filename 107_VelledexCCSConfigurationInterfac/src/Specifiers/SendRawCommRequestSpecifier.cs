using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// The Send Raw Comm Request to the CoreClient.
    /// </summary>
    public class SendRawCommRequestSpecifier : ISpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendRawCommRequestSpecifier" />
        /// </summary>
        public SendRawCommRequestSpecifier(RequestBase request, WorkspaceHandle workspaceHandle, CallContext context)
        {
            // The raw request is held as its base type and stored by reference, with no null
            // check, so whoever reads it must handle the concrete request type itself.
            Request = request;
            WorkspaceHandle = workspaceHandle;
            Context = context;
        }

        /// <summary>
        /// Gets the raw communication request.
        /// </summary>
        public RequestBase Request { get; private set; }

        /// <summary>
        /// Gets the workspace handle.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Gets the call context. This can be used for tracing requests happening within the CoreClient.
        /// </summary>
        public CallContext Context { get; private set; }
    }
}

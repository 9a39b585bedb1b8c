using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A strongly typed Send Comm Request to the CoreClient.
    /// </summary>
    public class SendCommRequestSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets the send request payload.
        /// </summary>
        public SendRequestPayload SendRequestPayload { get; private set; }

        /// <summary>
        /// Gets the workspace handle.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Gets the call context. This can be used for tracing requests happening within the CoreClient.
        /// </summary>
        public CallContext Context { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendCommRequestSpecifier" /> class.
        /// </summary>
        /// <param name="sendRequestPayload">The sendRequestPayload</param>
        /// <param name="workspaceHandle">The workspace handle.</param>
        /// <param name="context">The call context.</param>
        public SendCommRequestSpecifier(SendRequestPayload sendRequestPayload, WorkspaceHandle workspaceHandle, CallContext context)
        {
            // The payload, handle and context are stored as given, with no null check; the payload
            // is held by reference, so the caller's later changes to it show through this
            // property.
            SendRequestPayload = sendRequestPayload;
            WorkspaceHandle = workspaceHandle;
            Context = context;
        }
    }
}

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A strongly typed Invoke Action Request to the CoreClient.
    /// </summary>
    public class InvokeActionSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets the  reference identifier.
        /// </summary>
        public DdItemReferenceIdentifier ReferenceIdentifier { get; private set; }

        /// <summary>
        /// Gets the workspace handle.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Gets the callback interface that is used by the CoreClient to return the invoke action result.
        /// </summary>
        public IActionConfigureCallback ActionCallback { get; private set; }

        /// <summary>
        /// Gets the user-supplied data that is passed back to the application in the invoke action result.
        /// </summary>
        public object ActionCallbackState { get; private set; }

        /// <summary>
        /// Gets the call context. This can be used for tracing requests happening within the CoreClient.
        /// </summary>
        public CallContext Context { get; private set; }

        /// <summary>
        /// Gets a Boolean that returns true if the specifier originated from passthrough action.
        /// </summary>
        public bool IsPostCommitAction { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvokeActionSpecifier" /> class.
        /// </summary>
        /// <param name="referenceIdentifier">The reference identifier.</param>
        /// <param name="workspaceHandle">The workspace handle.</param>
        /// <param name="actionCallback">This callback interface is used by the CoreClient to return the invoke action result.</param>
        /// <param name="callbackState">User-supplied data that is passed back to the application in the invoke action result.</param>
        /// <param name="callContext">The call context.</param>
        /// <param name="isPostCommitAction">Boolean indicating whether the specifier is created for passthrough action.</param>
        public InvokeActionSpecifier(DdItemReferenceIdentifier referenceIdentifier, WorkspaceHandle workspaceHandle, IActionConfigureCallback actionCallback, object callbackState, CallContext callContext, bool isPostCommitAction = false)
        {
            // Every argument is stored as given, with no null check, and none can change after
            // construction because all setters are private.
            ReferenceIdentifier = referenceIdentifier;
            WorkspaceHandle = workspaceHandle;
            ActionCallback = actionCallback;
            // The state object is held by reference and is never read or altered here, so any
            // later change the caller makes to it is seen by whoever reads this property.
            ActionCallbackState = callbackState;
            Context = callContext;
            // When the caller leaves the last argument out, it defaults to false, so only callers
            // that pass true mark the request as post-commit.
            IsPostCommitAction = isPostCommitAction;
        }
    }
}

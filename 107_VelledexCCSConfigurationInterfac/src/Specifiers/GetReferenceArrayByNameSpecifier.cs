using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A GetReferenceArrayByName is an operation performed on the configuration data server 
    /// that will return a set of ReferenceArray configuration objects whose names 
    /// match the input name.
    /// </summary>
    public class GetReferenceArrayByNameSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets or sets the parent reference identifier.
        /// </summary>
        /// <value>The parent reference identifier.</value>
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        /// <summary>
        /// Gets or sets the name of the reference array.
        /// </summary>
        /// <value>The name of the reference array.</value>
        public string ReferenceArrayName { get; private set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public CallContext Context { get; private set; }

        /// <summary>
        /// Gets or sets the workspace handle.
        /// </summary>
        /// <value>The workspace handle.</value>
        public WorkspaceIdentifier.WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetReferenceArrayByNameSpecifier"/> class.
        /// </summary>
        /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
        /// <param name="workspaceHandle">The workspace handle.</param>
        /// <param name="referenceArrayName">Name of the reference array.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">parentReferenceIdentifier</exception>
        /// <exception cref="System.ArgumentException">referenceArrayName</exception>
        public GetReferenceArrayByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, WorkspaceIdentifier.WorkspaceHandle workspaceHandle, string referenceArrayName, CallContext context)
        {
            // The parent check runs before the name check, so when both arguments are bad the
            // caller gets ArgumentNullException.
            if (parentReferenceIdentifier == null)
            {
                throw new System.ArgumentNullException("parentReferenceIdentifier");
            }
            // Null and empty names are rejected, but whitespace-only names pass and are stored
            // unchanged.
            if (string.IsNullOrEmpty(referenceArrayName))
            {
                // This single-argument ArgumentException overload treats "referenceArrayName" as
                // the message, so ParamName stays null.
                throw new System.ArgumentException("referenceArrayName");
            }

            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            this.ReferenceArrayName = referenceArrayName;
            // The context and the workspace handle are assigned without checks, so either may be
            // null or a default value.
            this.Context = context;
            this.WorkspaceHandle = workspaceHandle;
        }
    }
}
